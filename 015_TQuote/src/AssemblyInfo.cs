using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

// 組件的一般資訊是由下列的屬性集控制。
// 變更這些屬性值即可修改組件的相關資訊。
[assembly: AssemblyTitle("TQuote")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("SELTADOR")]
[assembly: AssemblyProduct("TQuote")]
[assembly: AssemblyCopyright("Copyright © SELTADOR 2015")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// 將 ComVisible 設定為 false 會使得這個組件中的任何型別
// 對 COM 元件而言均為不可見。 如果你需要存取 COM 元件中的某個型別，
// 請在該型別上將 ComVisible 屬性設為 true。
[assembly: ComVisible(false)]

[assembly: ThemeInfo(
    ResourceDictionaryLocation.None,            //主題特定資源字典所在的位置
                                                //(當資源未找到於頁面
                                                // 或應用程式資源字典中時使用)
    ResourceDictionaryLocation.SourceAssembly   //泛型資源字典所在的位置
                                                //(當資源未找到於頁面
                                                // 應用程式或任何主題特定資源字典中時使用)
)]

// 組件的版本資訊是由下列四個值構成:
//
//      主要版本
//      次要版本 
//      組建編號
//      修訂
//
[assembly: AssemblyVersion("1.0.0.5")]
[assembly: AssemblyFileVersion("1.0.0.5")]
