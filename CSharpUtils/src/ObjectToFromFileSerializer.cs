using System;
using System.IO;
using System.Xml.Serialization;

namespace CSharpUtils
{
	/// <summary>
	/// Base of the settings classes that are kept in an XML file with System.Xml.Serialization.
	/// </summary>
	public class ObjectToFromFileSerializer
	{
		/// <summary>
		/// Returns the object read from the file, or null when the file cannot be read.
		/// </summary>
		protected static object prtReadSettings(string parFileName, Type parType)
		{
			try
			{
				using (FileStream locStream = new FileStream(parFileName, FileMode.Open, FileAccess.Read))
				{
					return new XmlSerializer(parType).Deserialize(locStream);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes this object to the file as the given type.
		/// </summary>
		protected void prtWriteSettings(string parFileName, Type parType)
		{
			using (FileStream locStream = new FileStream(parFileName, FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(parType).Serialize(locStream, this);
			}
		}
	}
}
