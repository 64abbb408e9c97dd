/*
 * Tree model node for the portfolio tree that carries an icon and a model type telling which kind
 * of portfolio item it shows.
 */
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;

namespace DormeMex.views
{
    class PortfolioNode : Node
    {
        public enum ModelType
        {
            Strategy,
            SymbolList,
            TrSymbol,
            InfSymbol,
            SignalList,
            Signal,
        }

        readonly Bitmap icon;
        readonly ModelType modelType;


        public PortfolioNode(string text, Bitmap _icon, ModelType _type)
            : base(text)
        {
            icon = _icon;
            modelType = _type;
        }

        public Bitmap Icon
        {
            get
            {
                return icon;
            }
        }

        public ModelType ModelNodeType
        {
            get
            {
                return modelType;
            }
        }

        /// <summary>
        /// Callers must pass a PortfolioNode; with any other node or null, the as-cast gives null
        /// and the property read throws NullReferenceException.
        /// </summary>
        public static ModelType NodeType(Node _node)
        {
            return (_node as PortfolioNode).ModelNodeType;
        }
    }
}
