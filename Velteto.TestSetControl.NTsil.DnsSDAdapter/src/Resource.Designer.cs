#pragma warning disable CS1591

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter {
	[System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Tools.BootstrapTasks", "16.0.0.0")]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
		
		static Resource()
		{
		}
		
		public Resource() : 
				base()
		{
		}
	}
}
#pragma warning restore CS1591
