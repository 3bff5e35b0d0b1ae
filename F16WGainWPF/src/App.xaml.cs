using System.Windows;
using System.Windows.Controls;                           
using System.Windows.Markup;                             

namespace F16WGainWPF
{    
	#region "App"
	public partial class App : System.Windows.Application
	{
	}
	#endregion    
  
}
