/*
 * Keeps one strategy's branch of a TreeViewAdv model in step with that strategy's data. The branch
 * is a strategy node whose child 0 lists instruments and whose child 1 lists signals. OnInsert
 * builds the empty branch, and Draw refreshes it. A refresh walks the data and reconciles the
 * children in place: each non-empty grid row, grid cell or named signal takes the next view slot,
 * renaming the child already there or inserting a new one, and any children past the last slot
 * used are removed. Each child's Tag keeps its source index, so later lookups can map a node back
 * to its data even when empty entries were skipped.
 */
using System;
using DormeMex.Properties;

using Aga.Controls.Tree;

using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using DormeMex.Strings;


namespace DormeMex.views
{
	class StrategyTreeView
	{
		private readonly TreeViewAdv tree;
		private readonly TreeModel model;
		private readonly TreeViewVsDataMapper mapper;
		private readonly IPortfolioStrategy strategyData;

		/// <summary>
		/// Cached handles to the branch, set by InsertStrategyNode or UpdateStrategyNode;
		/// symbolsListNode is also re-read from the model during row updates.
		/// </summary>
		private Node strategyNode;
		private Node symbolsListNode;
		private Node signalsNode;

		public StrategyTreeView(int _num, IPortfolioStrategy _strategyData, TreeViewAdv _tree, TreeViewVsDataMapper _mapper)
		{
			tree = _tree;
			mapper = _mapper;
			strategyData = _strategyData;
			// The cast requires the tree to be backed by a TreeModel; all node edits here go
			// through this model.
			model = (TreeModel)tree.Model;
		}

		public void Draw(GridRangeOwned _owned)
		{
			// UpdateStrategyNode must run first, because it sets strategyNode, which the signals
			// update reads at the end; UpdateTrSymbols nests its own BeginUpdate/EndUpdate pair
			// inside this one.
			tree.BeginUpdate();

			UpdateStrategyNode(_owned);

			//update all strategy trsymbols
			UpdateTrSymbols(_owned);

			// Child 1 of the strategy node is the signals list, as laid out by InsertStrategyNode.
			UpdateSignalsNodes(strategyNode.Nodes[1]);

			tree.EndUpdate();
		}

		private void UpdateTrSymbols(GridRangeOwned _owned)
		{
			ISymbolsGrid dataGrid = strategyData.Grid;
			int dataRowsCount = dataGrid.RowCount;
			tree.BeginUpdate();
			try
			{
				// Child 0 of the mapped strategy node is the instruments list that receives one
				// child per non-empty row.
				UpdateTrSymbolsNodes(model.Nodes[mapper.StrategyNodeIdByStrategyId(_owned.ID)].Nodes[0], dataRowsCount, _owned);
			}
			finally
			{
				tree.EndUpdate();
			}
		}

		// returns this node's index if changed
		// -1 otherwize
		private int UpdateTrSymbolTree(int rowNum, int prevViewIndex, GridRangeOwned _range)
		{
			// An empty row takes no slot: if the child at the next slot is still tagged with this
			// row, it is dropped, and -1 tells the caller to keep its previous index. For example,
			// with rows "A", "" and "B", row 0 fills slot 0, row 1 is skipped, and row 2 fills
			// slot 1 with Tag 2.
			int thisViewIndex = prevViewIndex + 1;
			if (IsStrategyDataRowEmpty(strategyData.Grid, rowNum))
			{
				symbolsListNode = model.Nodes[_range.ID].Nodes[0];
				// The cast assumes every instrument child carries an int row number in its Tag,
				// which UpdateTrSymbolNode guarantees for nodes it touches.
				if (thisViewIndex < symbolsListNode.Nodes.Count && (int)symbolsListNode.Nodes[thisViewIndex].Tag == rowNum)
					symbolsListNode.Nodes.RemoveAt(thisViewIndex);
				return -1;
			}
			
			Node trSymbolNode = UpdateTrSymbolNode(rowNum, prevViewIndex, _range);

			//update information symbols
			ISymbolsGrid dataGrid = strategyData.Grid;
			GridRC dataRC = new GridRC();
			dataRC.Row = rowNum;
			int dataColumnsCount = dataGrid.ColumnCount;
            UpdateInfSymbolsNodes(dataRC, dataGrid, dataColumnsCount, trSymbolNode);
			return trSymbolNode.Index;
		}


		private void UpdateTrSymbolsNodes(Node parent, int rowsCount, GridRangeOwned _owned)
		{
			// prevViewIndex only advances on non-empty rows, so after the loop prevViewIndex + 1
			// is the count of children still in use.
			int prevViewIndex = -1;
			int newNiewIndex = prevViewIndex;
			for (int i = 0; i < rowsCount; i++)
			{
				newNiewIndex = UpdateTrSymbolTree(i, prevViewIndex, _owned);
				if (newNiewIndex > -1) prevViewIndex = newNiewIndex;
			}
			RemoveDeprecatedNodes(parent, prevViewIndex + 1, parent.Nodes.Count - 1);
		}

		private static void UpdateInfSymbolsNodes(GridRC dataRC, ISymbolsGrid dataGrid, 
			int dataColumnsCount, Node parent)
		{
			//update information symbols
			int prevViewIndex = -1;
			int newViewIndex = prevViewIndex;
			// Column 0 holds the instrument name shown on the parent node, so information entries
			// start at column 1, and each one keeps its column number in Tag.
			dataRC.Column = 1; //ignore 'Instruments'
			while (dataRC.Column<dataColumnsCount)
			{
				newViewIndex = UpdateInfSymbolNode(parent, dataRC, prevViewIndex, dataGrid);
				if (newViewIndex >-1) prevViewIndex = newViewIndex;
				dataRC.Column++;
			}
			RemoveDeprecatedNodes(parent, prevViewIndex + 1, parent.Nodes.Count - 1);
		}

		private void UpdateSignalsNodes(Node parent)
		{
			int prevViewIndex = -1;
			int newViewIndex = prevViewIndex;
			ISignalsCollection dataCollection = strategyData.Signals;
			for (int i = 0; i < dataCollection.Count; i++)
			{
				newViewIndex = UpdateSignalNode(parent, i, prevViewIndex, dataCollection[i]);
				if (newViewIndex > -1) prevViewIndex = newViewIndex;
			}

			RemoveDeprecatedNodes(parent, prevViewIndex + 1, parent.Nodes.Count - 1);
		}

		private int UpdateSignalNode(Node parent, int signalId, int prevViewIndex, ISignal signal)
		{
			// Signals with a null or empty name are not shown and take no slot; a shown signal's
			// Tag is its position in the data collection.
			if (string.IsNullOrEmpty(signal.Name)) return -1;
		    Node node;
			int thisViewIndex = prevViewIndex + 1;
			if ((parent.Nodes == null) || (thisViewIndex > parent.Nodes.Count - 1))
			{
				node = new PortfolioNode(signal.Name, Resources.signal, PortfolioNode.ModelType.Signal);
				parent.Nodes.Insert(thisViewIndex, node);
			}
			else
			{
				node = parent.Nodes[thisViewIndex];
				node.Text = signal.Name;
			}
			node.Tag = signalId;
			return node.Index;
		}

		public void OnInsert(int index)
		{
			InsertStrategyNode(index);
		}

		private void InsertStrategyNode(int index)
		{
			// Children are inserted at fixed positions 0 and 1; Draw, UpdateStrategyNode and the
			// tree actors all reach the instrument and signal lists by these positions.
			strategyNode = new PortfolioNode(strategyData.Name, Resources.strategy, PortfolioNode.ModelType.Strategy);
			model.Nodes.Insert(index, strategyNode);
		    model.Nodes[index].Tag = "asdge";
			symbolsListNode = new PortfolioNode(FormatSymbolListNodeName(strategyData.Name), Resources.symbollist, PortfolioNode.ModelType.SymbolList);
			strategyNode.Nodes.Insert(0, symbolsListNode);
			signalsNode = new PortfolioNode(FormatSignalsNodeName(), Resources.signals, PortfolioNode.ModelType.SignalList);
			strategyNode.Nodes.Insert(1, signalsNode);
		}

		/// <summary>
		/// Removes every child from `from` to the last one; the `to` argument is ignored in favour
		/// of the current last index.
		/// </summary>
		private static void RemoveDeprecatedNodes(Node parent, int from, int to)
		{
			if (from < parent.Nodes.Count)
				RemoveChildNodesRange(parent, from, parent.Nodes.Count-1);
		}
		
		private static void RemoveChildNodesRange(Node _parent, int from, int to)
		{
			// Removing from the end downward keeps the lower indexes valid while the loop runs.
			for (int i = to; i >= from; i--)
			    _parent.Nodes.RemoveAt(i);
		}

		private void UpdateStrategyNode(GridRangeOwned _owned)
		{
			// If the mapped index is past the model's last node, the branch is created there;
			// otherwise the existing branch is reused and its two list children are cached.
			int strategyNodeIndex = mapper.StrategyNodeIdByStrategyId(_owned.ID);
			if ((model.Nodes == null) || (strategyNodeIndex > model.Nodes.Count - 1))
				InsertStrategyNode(strategyNodeIndex);
			else
			{
				strategyNode = model.Nodes[strategyNodeIndex];
				symbolsListNode = strategyNode.Nodes[0];
				signalsNode = strategyNode.Nodes[1];
			}

			GridRange gr = _owned.Range;

			// Names are refreshed only when the range starts at row 0 and is semi-open.
			if(gr.From.Row == 0)
				if (_owned.Range.IsSemiOpen)
					{
						model.Nodes[strategyNodeIndex].Text = strategyData.Name;
						model.Nodes[strategyNodeIndex].Nodes[0].Text = FormatSymbolListNodeName(strategyData.Name);
					}
		}

		/// <summary>
		/// Returns the same resource string whatever name is passed.
		/// </summary>
		private static string FormatSymbolListNodeName(string name)
		{
			return ResourceStr.InstrumentsNodeName;
		}

		private static string FormatSignalsNodeName()
		{
			return ResourceStr.SignalsNodeName;
		}


		private Node UpdateTrSymbolNode(int rowNum, int prevViewIndex, GridRangeOwned _owned)
		{
			Node trSymbolNode;
			int thisViewIndex = prevViewIndex + 1;
			string trSymbolName;
			// Only a range that starts at column 0 re-reads and applies the instrument name. For
			// other ranges the child already at the slot is reused unchanged through the cached
			// symbolsListNode, so that child must already exist.
			if (_owned.Range.From.Column == 0)
			{
				symbolsListNode = model.Nodes[mapper.StrategyNodeIdByStrategyId(_owned.ID)].Nodes[0];
				trSymbolName = strategyData.Grid.Strings[rowNum, 0];
				if ((symbolsListNode.Nodes == null) || (thisViewIndex > symbolsListNode.Nodes.Count - 1))
				{
					trSymbolNode = new PortfolioNode(trSymbolName, Resources.symbol, PortfolioNode.ModelType.TrSymbol);
					symbolsListNode.Nodes.Insert(thisViewIndex, trSymbolNode);
				}
				else
				{
					trSymbolNode = symbolsListNode.Nodes[thisViewIndex];
					trSymbolNode.Text = trSymbolName;
				}
			}
			else //ignore information symbols
				trSymbolNode = symbolsListNode.Nodes[thisViewIndex];
			trSymbolNode.Tag = rowNum;
			return trSymbolNode;
		}

		private static bool IsStrategyDataRowEmpty(ISymbolsGrid _grid, int _rowNum)
		{
			// A row counts as empty when its column 0 string is null or empty.
			return string.IsNullOrEmpty(_grid.Strings[_rowNum,0]);
		}


		//returns -1 if empty
		private static int UpdateInfSymbolNode(Node _trSymbolNode, GridRC infSymbolRC, int prevViewIndex, ISymbolsGrid dataGrid)
		{
			string data = dataGrid.Strings[infSymbolRC];

			if (string.IsNullOrEmpty(data))
				return -1;

			Node infSymbolNode;
			int thisViewIndex = prevViewIndex + 1;
			if ((_trSymbolNode.Nodes == null) || (thisViewIndex > _trSymbolNode.Nodes.Count - 1))
			{
				infSymbolNode = new PortfolioNode(data, Resources.symbolother, PortfolioNode.ModelType.InfSymbol);
				_trSymbolNode.Nodes.Insert(thisViewIndex, infSymbolNode);
			}
			else
			{
				infSymbolNode = _trSymbolNode.Nodes[thisViewIndex];
				infSymbolNode.Text = data;
			}
			// The column number stored here is what the information-entry actor later reads back
			// as the grid column.
			infSymbolNode.Tag = infSymbolRC.Column;
			return infSymbolNode.Index;
		}
	}
}
