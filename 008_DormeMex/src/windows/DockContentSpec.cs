/*
 * Base docked window that carries its own hidden menu strip holding the New, Load, Save and Save
 * As portfolio items with their Ctrl shortcuts. The constructor builds that menu and sets the
 * window to hide rather than close. Subclasses call InitGlobalHotKeys with the main form to bind
 * each item to its command through MenuUpdatable; before that call the items have shortcuts but no
 * command registered. OnError brings the window forward and focuses the offending control before
 * throwing, so the user sees the control the error concerns.
 */
using System;
using System.Windows.Forms;
using DormeMex.Common;
using WeifenLuo.WinFormsUI.Docking;
using DormeMex.views;
using DormeMex.commands;

namespace DormeMex.windows
{
    public class DockContentSpec : DockContent
    {
        /// <summary>
        /// Stays null until InitGlobalHotKeys runs.
        /// </summary>
        protected MenuUpdatable hotkeysMenuUpdatable;

        protected System.Windows.Forms.MenuStrip menuStrip;
        protected System.Windows.Forms.ToolStripMenuItem hotkeysMenu;
        protected ToolStripMenuItem newToolStripMenuItem;
        protected ToolStripMenuItem loadPorToolStripMenuItem;
        protected ToolStripMenuItem savePortfolioToolStripMenuItem;
        protected ToolStripMenuItem savePortfolioAsToolStripMenuItem;

        /// <summary>
        /// Builds the strip and its four items in code, the way a designer-written method would,
        /// and adds the strip to this window's controls.
        /// </summary>
        private void InitHotKeyMenu()
        {
            this.menuStrip = new MenuStrip();
            this.hotkeysMenu = new ToolStripMenuItem();

            this.newToolStripMenuItem = new ToolStripMenuItem();
            this.loadPorToolStripMenuItem = new ToolStripMenuItem();
            this.savePortfolioToolStripMenuItem = new ToolStripMenuItem();
            this.savePortfolioAsToolStripMenuItem = new ToolStripMenuItem();

            this.menuStrip.SuspendLayout();
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
            this.hotkeysMenu});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(860, 24);
            this.menuStrip.Text = "menuStrip";
            // The strip and its drop-down are kept out of sight; the items exist only to carry the
            // Ctrl+N, Ctrl+O, Ctrl+S and Ctrl+Shift+S bindings.
            this.menuStrip.Visible = false;
            // 
            // hotkeysMenu
            // 
            this.hotkeysMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this.newToolStripMenuItem,
            this.loadPorToolStripMenuItem,
            this.savePortfolioToolStripMenuItem,
            this.savePortfolioAsToolStripMenuItem
            });
            this.hotkeysMenu.Name = "hotkeysMenu";
            this.hotkeysMenu.Size = new System.Drawing.Size(25, 20);
            this.hotkeysMenu.Text = "hotkeysMenu";
            this.hotkeysMenu.Visible = false;
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeys =
                ((Keys)((Keys.Control | Keys.N)));
            this.newToolStripMenuItem.Size = new System.Drawing.Size(247, 22);
            this.newToolStripMenuItem.Text = "New Portfolio";
            // 
            // loadPorToolStripMenuItem
            // 
            this.loadPorToolStripMenuItem.Name = "loadPorToolStripMenuItem";
            this.loadPorToolStripMenuItem.ShortcutKeys =
            ((Keys)((Keys.Control | Keys.O)));
            this.loadPorToolStripMenuItem.Size = new System.Drawing.Size(247, 22);
            this.loadPorToolStripMenuItem.Text = "Load Portfolio...";            
            // 
            // savePortfolioToolStripMenuItem
            // 
            
            this.savePortfolioToolStripMenuItem.Name = "savePortfolioToolStripMenuItem";
            this.savePortfolioToolStripMenuItem.ShortcutKeys =
            ((Keys)((Keys.Control | Keys.S)));
            this.savePortfolioToolStripMenuItem.Size = new System.Drawing.Size(247, 22);
            this.savePortfolioToolStripMenuItem.Text = "Save Portfolio";
            // 
            // savePortfolioAsToolStripMenuItem
            // 
            this.savePortfolioAsToolStripMenuItem.Name = "savePortfolioAsToolStripMenuItem";
            this.savePortfolioAsToolStripMenuItem.ShortcutKeys =
            ((Keys)((Keys.Control | Keys.Shift | Keys.S)));
            this.savePortfolioAsToolStripMenuItem.Size = new System.Drawing.Size(247, 22);
            this.savePortfolioAsToolStripMenuItem.Text = "Save Portfolio As...";         

            // The strip must be among this window's controls for its items to belong to the
            // window.
            this.Controls.Add(menuStrip);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
        }

        public DockContentSpec() : base()
        {
            InitHotKeyMenu();

            // Closing hides the window, so the same instance and its menu bindings can be shown
            // again.
            HideOnClose = true;
        }

        /// <summary>
        /// Uses the main form's environment and command set, so the shortcuts here run the same
        /// commands as the main form.
        /// </summary>
        protected void InitGlobalHotKeys(MainForm _mainForm)
        {
            hotkeysMenuUpdatable = new MenuUpdatable(_mainForm.Environment, _mainForm.MainController.Commands, menuStrip);           
            hotkeysMenuUpdatable.RegisterItem(newToolStripMenuItem, UICommandID.NewPortfolio);
            hotkeysMenuUpdatable.RegisterItem(savePortfolioToolStripMenuItem, UICommandID.SavePortfolio);
            hotkeysMenuUpdatable.RegisterItem(savePortfolioAsToolStripMenuItem, UICommandID.SavePortfolioAs);
            hotkeysMenuUpdatable.RegisterItem(loadPorToolStripMenuItem, UICommandID.LoadPortfolio);
        }

        /// <summary>
        /// Never returns normally: the VerifyingException always propagates to the caller after the
        /// window is shown and the control focused.
        /// </summary>
        protected void OnError(string text, Control _control)
        {
            Show();
            _control.Focus();
            throw new VerifyingException(text);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DockContentSpec));
            this.SuspendLayout();
            // 
            // DockContentSpec
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "DockContentSpec";
            this.ResumeLayout(false);
        }
    }
}
