namespace DormeMex.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources
	{
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((object.ReferenceEquals(resourceMan, null)))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DormeMex.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		
		internal static string activeDataSource
		{
			get
			{
				return ResourceManager.GetString("activeDataSource", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap AnchorIconPin
		{
			get
			{
				object obj = ResourceManager.GetObject("AnchorIconPin", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap AnchorUnpin
		{
			get
			{
				object obj = ResourceManager.GetObject("AnchorUnpin", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap BackTest
		{
			get
			{
				object obj = ResourceManager.GetObject("BackTest", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string data
		{
			get
			{
				return ResourceManager.GetString("data", resourceCulture);
			}
		}
		
		internal static string dataRange_barsBack_Invalid
		{
			get
			{
				return ResourceManager.GetString("dataRange_barsBack_Invalid", resourceCulture);
			}
		}
		
		internal static string dataRange_barsBack_Value_Between
		{
			get
			{
				return ResourceManager.GetString("dataRange_barsBack_Value_Between", resourceCulture);
			}
		}
		
		internal static string dataRange_FromTo
		{
			get
			{
				return ResourceManager.GetString("dataRange_FromTo", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap datarange_tab
		{
			get
			{
				object obj = ResourceManager.GetObject("datarange_tab", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string deleteStrategyWarning
		{
			get
			{
				return ResourceManager.GetString("deleteStrategyWarning", resourceCulture);
			}
		}
		
		internal static string enterTheNumber
		{
			get
			{
				return ResourceManager.GetString("enterTheNumber", resourceCulture);
			}
		}
		
		internal static string informationalSymbol
		{
			get
			{
				return ResourceManager.GetString("informationalSymbol", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap Load
		{
			get
			{
				object obj = ResourceManager.GetObject("Load", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap New
		{
			get
			{
				object obj = ResourceManager.GetObject("New", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap Optimize
		{
			get
			{
				object obj = ResourceManager.GetObject("Optimize", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string programName
		{
			get
			{
				return ResourceManager.GetString("programName", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap properties_tab
		{
			get
			{
				object obj = ResourceManager.GetObject("properties_tab", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string renameStrategyWarning
		{
			get
			{
				return ResourceManager.GetString("renameStrategyWarning", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap Save
		{
			get
			{
				object obj = ResourceManager.GetObject("Save", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string saveRequest
		{
			get
			{
				return ResourceManager.GetString("saveRequest", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap signal
		{
			get
			{
				object obj = ResourceManager.GetObject("signal", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap signals
		{
			get
			{
				object obj = ResourceManager.GetObject("signals", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap strategy
		{
			get
			{
				object obj = ResourceManager.GetObject("strategy", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap symbol
		{
			get
			{
				object obj = ResourceManager.GetObject("symbol", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap symbollist
		{
			get
			{
				object obj = ResourceManager.GetObject("symbollist", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap symbolother
		{
			get
			{
				object obj = ResourceManager.GetObject("symbolother", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string tradeableSymbol
		{
			get
			{
				return ResourceManager.GetString("tradeableSymbol", resourceCulture);
			}
		}
		
		internal static global::System.Drawing.Bitmap ViewBackTest
		{
			get
			{
				object obj = ResourceManager.GetObject("ViewBackTest", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static global::System.Drawing.Bitmap ViewOptimize
		{
			get
			{
				object obj = ResourceManager.GetObject("ViewOptimize", resourceCulture);
				return ((global::System.Drawing.Bitmap)(obj));
			}
		}
		
		internal static string warningCopyright
		{
			get
			{
				return ResourceManager.GetString("warningCopyright", resourceCulture);
			}
		}
	}
}
