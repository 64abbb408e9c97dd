// Stand-in for I4Framework.SymbolLookupData (the shell library's symbol-search entry): a symbol id
// and its display name, as the contract search boxes list them.
namespace I4Framework
{
    public partial class SymbolLookupData
    {
        public string ID { get; set; } = "";
        public string Name { get; set; } = "";
    }
}
