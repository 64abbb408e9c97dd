/*
 * Base for settings text boxes that a host window initialises, loads, validates and saves through
 * virtual hooks. Init stores the environment, and PostLoad later attaches a TextChanged handler
 * that raises the portfolio-editing event. Init must run before the first text change after
 * PostLoad, because the handler reads the stored environment. Text set before PostLoad raises no
 * event. Dispose detaches the handler.
 */
using System;
using System.Windows.Forms;
using DormeMex.Common;
using PMAdapterInterface.environment;

namespace DormeMex.Controls
{
    public abstract class TextBoxValidatable<TParent> : System.Windows.Forms.TextBox, IDisposable
    {
        IEnvironment env;

        public virtual void Init(TParent _parent, IEnvironment _env)
        {
            env = _env;
        }


        void OnTextChanged(object sender, EventArgs e)
        {
            env.EventsGenerators.GetGenerator(EventsID.Portfolio_editing).Generate(null);
        }

        public virtual void Save()
        {
        }

        public void PostLoad()
        {
            TextChanged += OnTextChanged;
        }

        public virtual void Load()
        {
        }

        public virtual void Validate()
        {
        }

        protected void VerifyTextBoxIsntEmty(string text)
        {
            if (Text.Length == 0)
                throw new VerifyingException(text, this);
        }

        /// <summary>
        /// Range is 1 to 100000 inclusive; a non-integer text throws from int.Parse instead of
        /// raising VerifyingException.
        /// </summary>
        protected void VerifyTextBoxValueRange(string text)
        {
            int x = int.Parse(Text);

            if (x < 1 || x > 100000)
                throw new VerifyingException(text, this);
        }

        public void Dispose()
        {
            TextChanged -= OnTextChanged;            
        }
    }
}
