#pragma warning disable 1591

namespace MyRassegna.Droid {
    
    
    /// <summary>
    ///  Resource class.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7F030000
            public const int Tabbar = 2130903040;
            
            // aapt resource value: 0x7F030001
            public const int Toolbar = 2130903041;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
		
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
    }
}
#pragma warning restore 1591
