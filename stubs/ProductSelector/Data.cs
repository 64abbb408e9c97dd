// Stand-in for ProductSelector.Data (the symbol picker's entry): a symbol and its name.
namespace ProductSelector
{
    public partial class Data
    {
        public Data(string symbol, string name)
        {
            Symbol = symbol;
            Name = name;
        }

        public string Symbol { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Symbol + "  " + Name;
        }
    }
}
