using System;

namespace Common
{
	public class StatusBarEventArgs
	{
		public String pubString="";
		public Int32  pubColor=0;

		public StatusBarEventArgs()
		{
		}
	}
}
