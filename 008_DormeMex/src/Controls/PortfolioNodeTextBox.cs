/*
 * Commits a strategy rename typed into the portfolio tree only when the tree has focus, the new
 * label is non-empty and no longer than the strategy's NameLength, and no other strategy already
 * uses that name; the accepted label is then written to the strategy at the node's index.
 */
using System;
using Aga.Controls.Tree.NodeControls;
using System.Windows.Forms;
using Aga.Controls.Tree;
using PortfolioCommon;
using PMAdapterInterface.portfolio;
using DormeMex.Properties;

namespace DormeMex.Controls
{
    public class PortfolioNodeTextBox : NodeTextBox
    {
        TreeViewAdv tree;
        IPortfolioManager portfolioManager;

        public PortfolioNodeTextBox(TreeViewAdv _tree)
        {
            tree = _tree;
        }

        /// <summary>
        /// Must be set before any edit is applied, because DoApplyChanges dereferences it with no
        /// null check.
        /// </summary>
        public IPortfolioManager PortfolioManager
        {
            set
            {
                portfolioManager = value;
            }
        }

        protected override void DoApplyChanges(TreeNodeAdv node, Control editor)
        {
            if (tree.Focused && !String.IsNullOrEmpty(_label))
            {
                // The node's Index is used directly as the index into Strategies, both for the
                // length limit and for the write-back.
                if (_label.Length <= portfolioManager.Strategies[node.Index].NameLength)
                {
                    // search same name in list
                    for (int i = 0; i < portfolioManager.Strategies.Count; i++)
                    {
                        if (portfolioManager.Strategies[i].Name == _label)
                        {
                            // Renaming a strategy to its own current name ends silently, with no
                            // warning and no change.
                            if (node.Index == i)
                            {
                                return;
                            }

                            ProductPathInfo.MessageBox(Resources.renameStrategyWarning);
                            return;
                        }
                    }

                    // The base call updates the tree label first, and the name written to the
                    // strategy is read back from the node afterwards.
                    base.DoApplyChanges(node, editor);
                    // set new name in portfolio
                    portfolioManager.Strategies[node.Index].Name = base.GetLabel(node);
                }
            }
        }
    }
}
