/*
 * Defines the serializable data types that a logger and its configuration plugins exchange,
 * together with the control interface a plugin exposes and the delegates for its configuration
 * events. SectionInfo describes a section, and Parameter_Info describes one parameter along with
 * its limits and allowed values. Parameter_Info also normalizes incoming text through pubValidate.
 * Parameter_Value and Parameter_Value1 carry a single value, addressed by position or by name.
 * Dependency_Info holds a formula together with the parameters and constant strings it uses.
 */
using System;

namespace ConfigPluginTypes
{

	//
	// For consistency,an interface for configuration ConfigPluginSnapshotter should be derived from the parent configuration interface IConfigPluginControl
	//
	public interface IConfigPluginControl
	{
		//
		// ParILoggerConfig - an interface to the logger configuration
		// 
		void pubSetLoggerConfigInterface(ILoggerConfig parILoggerConfig);
		//
		// Before installing a new configuration, all active configuration plugins will verfy the new configuration
		// before SetParameters
		//
		void pubCheckConfiguration();
	}

	//
	// Configuration info supplied from logger to plugin 
	//

	public delegate void dlgNewConfigurationEvent(ConfigurationEventArgs locEvent);
	/// <summary>
	/// [Serializable] lets the runtime's serializers copy instances; the ArrayList does not
	/// constrain what kind of element a changed-parameter entry is.
	/// </summary>
	[Serializable]
	public class ConfigurationEventArgs 
	{
		public string pubNewConfigurationID;
		public string pubPreviousConfigurationID;
		public System.Collections.ArrayList parChangedParameters;
	}

	//
	// Configuration refresh info supplied from logger to plugin
	//

	public delegate void dlgNewSettingsEvent();

	//
	//  On request from the configuration plugin
	//

	[Serializable]
	// {SectionName,SectionType,Number of indexable parameter regarding all sections,Indexable Section Number,Number of Parameters of that section, Indexable Parameter Name}
	//
	public class SectionInfo {
		/// <summary>
		/// Copies field by field, so parSectionInfo must not be null; sharing the string references
		/// is harmless because strings are immutable.
		/// </summary>
		public SectionInfo(SectionInfo parSectionInfo)
		{
			this.pubSectionName = parSectionInfo.pubSectionName;
			this.pubSectionType = parSectionInfo.pubSectionType;
			this.pubSectionDescription = parSectionInfo.pubSectionDescription;
			this.pubIndexableSectionNumber = parSectionInfo.pubIndexableSectionNumber;
			this.pubIndexableSectionCount  = parSectionInfo.pubIndexableSectionCount;
			this.pubParameterNumber = parSectionInfo.pubParameterNumber;
			this.pubIndexableParameter = parSectionInfo.pubIndexableParameter;
		}

		/// <summary>
		/// Starts every string as empty and every count as zero, so no field of a new SectionInfo
		/// is null.
		/// </summary>
		public SectionInfo()
		{
			this.pubSectionName = "";
			this.pubSectionType = "";
			this.pubSectionDescription = "";
			this.pubIndexableSectionNumber = 0;
			this.pubIndexableSectionCount = 0;
			this.pubParameterNumber = 0;
			this.pubIndexableParameter = "";
		}

		public string pubSectionName;
		public string pubSectionType;
		public string pubSectionDescription;
		public int pubIndexableSectionNumber;
		public int pubIndexableSectionCount;
		public int pubParameterNumber;
		public string pubIndexableParameter;
	}

	[Serializable]
	public class Parameter_Info{
		/// <summary>
		/// Copies every field except pubPresentInIniFile and pubUpdatedParameterValue, which keep
		/// their CLR defaults of false and null. Both ArrayLists are shared with the source rather
		/// than copied, so editing the possible values of the copy also changes the original.
		/// </summary>
		public Parameter_Info(Parameter_Info parParameter_Info)
		{
			this.pubFirstRead = parParameter_Info.pubFirstRead;
			this.pubParameterName = parParameter_Info.pubParameterName;
			this.pubParameterComment = parParameter_Info.pubParameterComment;
			this.pubParameterType = parParameter_Info.pubParameterType;
			this.pubParameterVisualType = parParameter_Info.pubParameterVisualType;
			this.pubParameterDefaultValue = parParameter_Info.pubParameterDefaultValue;
			this.pubParameterValue = parParameter_Info.pubParameterValue;
			this.pubParameterMaximum = parParameter_Info.pubParameterMaximum;
			this.pubParameterMinimum = parParameter_Info.pubParameterMinimum;
			this.pubParameterAlias = parParameter_Info.pubParameterAlias;
			this.pubParameterAccessibility = parParameter_Info.pubParameterAccessibility;
			this.pubParameterPrecision = parParameter_Info.pubParameterPrecision;
            this.pubParameterCategory = parParameter_Info.pubParameterCategory;
            this.pubParameterCategoryDesc = parParameter_Info.pubParameterCategoryDesc;
			this.pubParameterRange = parParameter_Info.pubParameterRange;
			this.pubParameterEnable = parParameter_Info.pubParameterEnable;
			this.pubParameterPossibleValue = parParameter_Info.pubParameterPossibleValue;
			this.pubParameterPossibleValueAlias = parParameter_Info.pubParameterPossibleValueAlias;
			this.pubDisabledChars = parParameter_Info.pubDisabledChars;
			this.pubMaxLength = parParameter_Info.pubMaxLength; 
			this.pubVectorParameterRange = parParameter_Info.pubVectorParameterRange; 
		}

		/// <summary>
		/// Normalizes parValue according to pubParameterType; types other than "int" and
		/// "list_string" pass through unchanged.
		/// </summary>
		public string pubValidate(string parValue)
		{
			if (pubParameterType == "int") 
			{
				int locMaximum = int.MaxValue;
				int locMinimum = int.MinValue;
				int locValue;
				try
				{
					// An empty or unparsable bound throws here, and the catch leaves int.MaxValue
					// (or int.MinValue below) in place, so a missing bound means no limit.
					locMaximum = int.Parse(this.pubParameterMaximum,System.Globalization.NumberStyles.Integer);

				}
				catch(System.Exception)
				{
				}

				try
				{
					locMinimum = int.Parse(this.pubParameterMinimum,System.Globalization.NumberStyles.Integer);
				}
				catch(System.Exception)
				{
				}
				try
				{  
					// NumberStyles.Integer accepts a sign and surrounding whitespace, so " +7"
					// parses as 7 and is returned as "7". Text that is not an integer, including
					// null, comes back unchanged.
					locValue = int.Parse(parValue,System.Globalization.NumberStyles.Integer);
				}
				catch(System.Exception)
				{
					return parValue;
				}
				// Clamps into range. With minimum "0" and maximum "100", "250" yields "100" and
				// "-5" yields "0".
				if (locValue > locMaximum) locValue = locMaximum;
				if (locValue < locMinimum) locValue = locMinimum;
				return locValue.ToString();
			}
			else if (pubParameterType == "list_string") 
			{
				// Only digits and commas are accepted; one bad character rejects the whole input.
				// For example, "1,2,3" is returned as is, while "1;2" returns the stored
				// pubParameterValue. An empty string passes, and parValue must not be null here.
				for (int locJ = 0; locJ < parValue.Length; locJ++)
				{
					// Char.IsDigit also accepts non-ASCII Unicode decimal digits.
					if(!(Char.IsDigit(parValue[locJ]) || parValue[locJ] == ','))
						return pubParameterValue;
				}
			}
			else if (pubParameterType == "string") 
			{
				return parValue;
			}
			return parValue;
		}

		// generic
		public bool pubFirstRead;
		public string pubParameterName;
		public string pubParameterDefaultValue;
		public string pubParameterMinimum;
		public string pubParameterMaximum;
		public string pubParameterComment;
		public string pubParameterVisualType;
		public string pubParameterType;
		public int pubParameterRange;
		public System.Collections.ArrayList pubParameterPossibleValue;
		public System.Collections.ArrayList pubParameterPossibleValueAlias;
		public bool pubParameterEnable;
		public bool pubPresentInIniFile;
		public string pubDisabledChars;
		public int pubMaxLength;
        public int pubVectorParameterRange;

        //  inherited from logger
		public string pubUpdatedParameterValue;
		public string pubParameterValue;
		public string pubParameterAlias;
		public string pubParameterAccessibility;
		public string pubParameterPrecision;
        public string pubParameterCategory;
        public string pubParameterCategoryDesc;

		/// <summary>
		/// Creates empty possible-value lists and sets pubVectorParameterRange to 1, but leaves
		/// pubParameterValue, alias, accessibility, precision and both category fields null.
		/// </summary>
		public Parameter_Info() 
		{
			this.pubFirstRead = true;
			this.pubParameterName = "";
			this.pubParameterDefaultValue = "";
			//--
			this.pubParameterMinimum = "";
			this.pubParameterMaximum = "";
			//--
			this.pubParameterComment = "";
			this.pubParameterVisualType = "";
			this.pubParameterType = "";
			this.pubParameterRange = 0;
			this.pubParameterPossibleValue = new System.Collections.ArrayList();
			this.pubParameterPossibleValueAlias = new System.Collections.ArrayList();
			this.pubParameterEnable = true;
			this.pubPresentInIniFile = true;
			this.pubDisabledChars = "";
			this.pubMaxLength = 0;
            // This is set to 1 here and in the name/value constructor, while the copy constructor
            // takes the source's value.
            this.pubVectorParameterRange = 1;
            // Null means there is no pending update, so pubGetUpdatedParameterValue falls back to
            // pubParameterValue.
            this.pubUpdatedParameterValue = null;
		}
		/// <summary>
		/// Builds a plain "string" parameter whose default and current value are both parValue and
		/// whose alias is its name. Minimum, maximum, comment and both possible-value lists stay
		/// null, and pubPresentInIniFile stays false, so callers must null-check the lists.
		/// </summary>
		public Parameter_Info(string parName, string parValue) 
		{
			this.pubFirstRead = true;
			this.pubParameterName = parName;
			//--
			this.pubParameterType = "string";
			this.pubParameterVisualType = "";
			this.pubParameterDefaultValue = parValue;
			//--
			this.pubParameterValue = parValue;
			this.pubParameterAlias = parName;
			//--
			this.pubParameterAccessibility = "public";                                                           
			this.pubParameterEnable = true;
			this.pubDisabledChars = "";
			this.pubMaxLength = 0;
            this.pubVectorParameterRange = 1;
            this.pubUpdatedParameterValue = null;
		}

        /// <summary>
        /// Returns the pending update if one is set, otherwise the current value. For example, with
        /// a value of "5" and an update of "8" it returns "8", and after the update is reset to
        /// null it returns "5" again.
        /// </summary>
        public string pubGetUpdatedParameterValue()
        {
            if (this.pubUpdatedParameterValue == null)
                return this.pubParameterValue;
            else
                return this.pubUpdatedParameterValue;
        }
	}

	/// <summary>
	/// Addresses a value by section and parameter position, whereas Parameter_Value1 below
	/// addresses it by names.
	/// </summary>
	[Serializable]
		public class Parameter_Value
	{
		public int pubSectionCount;
		public int pubParameterCount;
		public string pubParameterValue;
		/// <summary>
		/// Leaves both counts at 0 and the value null.
		/// </summary>
		public Parameter_Value()
		{
		}
		public Parameter_Value(int parSectionCount, int parParameterCount, string parParameterValue)
		{
			this.pubSectionCount = parSectionCount;
			this.pubParameterCount = parParameterCount;
			this.pubParameterValue = parParameterValue;
		}
	}

	[Serializable]
		public class Parameter_Value1
	{
		public string pubSectionName;
		public string pubParameterName;
		public string pubParameterValue;
		/// <summary>
		/// Leaves all three strings null.
		/// </summary>
		public Parameter_Value1()
		{
		}
		public Parameter_Value1(string parSectionName, string parParameterName, string parParameterValue)
		{
			this.pubSectionName = parSectionName;
			this.pubParameterName = parParameterName;
			this.pubParameterValue = parParameterValue;
		}
	}
	/// <summary>
	/// Names one parameter by section and parameter name, with no value attached.
	/// </summary>
	[Serializable]
		public class Parameter_FullName
	{
		public string pubParameterName;
		public string pubSectionName;
	}

	[Serializable]
		public class Dependency_Info
	{
		public string pubDependencyName;
		public string pubDependencyValue;
		public string pubSectionName;
		public string pubParameterName;

		public string pubDependencyFormula;
		public System.Collections.ArrayList pubParameterList;
		public System.Collections.ArrayList pubConstantStringList;
		
		/// <summary>
		/// Only the two lists are created, empty; the name, value, section, parameter and formula
		/// strings start as null.
		/// </summary>
		public Dependency_Info()
		{
			this.pubParameterList = new System.Collections.ArrayList();
			this.pubConstantStringList = new System.Collections.ArrayList();
		}
		
	}
}
