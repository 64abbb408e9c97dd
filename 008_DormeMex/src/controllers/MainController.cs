/*
 * Creates the UI command factory from the main form's environment and portfolio manager and
 * exposes it as the command collection.
 */
using System;
using DormeMex.commands;
using DormeMex.Common;

namespace DormeMex.controllers
{
    public class MainController
    {
        private readonly UICommandsFactory commands;
        readonly MainForm mainForm;

        public MainController(MainForm _mainForm)
        {
            mainForm = _mainForm;

            // The form's portfolio manager is read once, when the controller is constructed.
            this.commands = new UICommandsFactory(mainForm.Environment, mainForm.PortfolioManager, mainForm);
        }

        public ICommandsCollection Commands
        {
            get { return this.commands; }
        }
    }
}
