/*
 * Provides a string cell editor whose button asks GridView for a symbol. The returned symbol is
 * written into the editor, applied to the cell, and the edit is then ended.
 */
using System;
using System.Windows.Forms;
using SourceGrid;
using DormeMex.controllers;


namespace DormeMex.views
{
    class SelectSymbolTextButton : SourceGrid.Cells.Editors.TextBoxButton
    {
        #region Constructor
        public SelectSymbolTextButton(MainController _controller, GridView _gridView) : base(typeof(string)) {
            controller = _controller;
            gridView = _gridView;
            EditableMode = EditableMode.Focus | EditableMode.AnyKey | EditableMode.DoubleClick | EditableMode.F2Key;
            Control.DialogOpen += OnDialogOpen;
        }
        #endregion

        #region Event handlers
        protected override void OnStartingEdit(CellContext cellContext, Control editorControl) {
            base.OnStartingEdit(cellContext, editorControl);
            // Stored so that OnDialogOpen can end this same edit after the symbol has been
            // applied.
            context = cellContext;
        }

        void OnDialogOpen(object sender, EventArgs e) {
            string symbol = gridView.OnSelectSymbolTextButton();
            Control.Value = symbol;
            ApplyEdit();
            // The context comes from OnStartingEdit, so the button is expected to fire only while
            // a cell is being edited.
            context.EndEdit(false);
        }
        #endregion

        #region Private
        GridView gridView;
        MainController controller;
        CellContext context;
        #endregion

    }
}
