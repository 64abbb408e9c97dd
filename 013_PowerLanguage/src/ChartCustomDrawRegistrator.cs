/*
 * Keeps a locked list of chart drawers and turns the derived class's activate and deactivate hooks
 * on and off as that list goes from empty to non-empty and back, once OnInitialize has run. OnDraw
 * copies the list and calls each drawer's Draw outside the lock, so a drawer can register or
 * unregister during a draw. Locks nest in one order: the instance first, then m_items.
 */
using System;
using System.Collections.Generic;
using IxteTo.ActiveObject;

namespace PowerLanguage
{
	public abstract class ChartCustomDrawRegistrator : IChartCustomDrawRegistrator {
        #region Virtual members
        protected abstract void activate();
        protected abstract void deactivate();
        #endregion

        #region Virtual overridables
        public abstract void ReDraw();
        public abstract IDrawDataEnviroment Environment { get; }
        #endregion

        #region Interface for configuration

        /// <summary>
        /// Drawers registered before initialization did not activate anything, so this restarts the
        /// hooks once the list is known to hold drawers.
        /// </summary>
        protected void OnInitialize() {
            lock (this) {
                bool state = false;
                m_initialized = true;
                lock (m_items) state = 0 < m_items.Count;

                if (state)
                {
                    deactivate();
                    activate();
                }
            }
        }

        protected void OnDraw(DrawContext context, EDrawPhases _phase) {
            IChartCustomDrawer[] items;
            lock (m_items) { items = m_items.ToArray(); }
            for (var i = 0; i < items.Length; ++i)
                items[i].Draw(context, _phase);            
        }
        #endregion

        #region Items
        private readonly List<IChartCustomDrawer> m_items = new List<IChartCustomDrawer>();

        void IChartCustomDrawRegistrator.Register(IChartCustomDrawer drawer) {
            lock (this) {
                bool empty = false;
                // Activation happens only for the first drawer added after initialization. Before
                // that it waits for OnInitialize.
                lock (m_items) empty = m_items.Count == 0 && m_initialized;

                if (empty)
                    activate();
                lock (m_items) m_items.Add(drawer);
            }
        }

        void IChartCustomDrawRegistrator.Unregister(IChartCustomDrawer drawer) {
            lock (this) {
                bool empty = false;
                lock (m_items) {
                    m_items.Remove(drawer);
                    // Deactivation happens only when the list becomes empty after initialization.
                    empty = m_items.Count == 0 && m_initialized;
                }
               
                if (empty)
                    deactivate();
            }
        }

        private volatile bool m_initialized;
        #endregion
    }
}
