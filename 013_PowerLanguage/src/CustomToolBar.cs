/*
 * Hosts a Windows Forms ToolStrip inside a UserControl and gives the host's handle to a derived
 * class, which embeds and shows it. All strip work runs on an ActiveObjectOnWindowMessages bound
 * to the chart window handle. start, AccessToolBar and Visible wait for their job through DoSync,
 * and AccessToolBarAsync only queues its job. A reference count that starts at one ends in
 * Dispose. Dispose queues the teardown of the strip and then of the active object. After each dock
 * change the owner is told through on_dock_changed.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using IxteTo.ActiveObject;

namespace PowerLanguage {
    public abstract class CustomToolBar : ICustomToolBar {
        protected abstract void on_create_control(IntPtr _handle);
        protected abstract void on_destroy_control(IntPtr _handle);
        protected abstract void hide_control();
        protected abstract void show_control();
        protected abstract void on_dock_changed(DockStyle _style, bool _before_or_after);

        public IntPtr ChartHwnd { get; private set; }
        private MyToolStrip m_tb;
        private ActiveObject m_ao;

        /// <summary>
        /// Starts at 1, so the creator holds the first reference without calling AddRef.
        /// </summary>
        private long m_refs = 1;

        protected CustomToolBar(IntPtr _hndl) {
            ChartHwnd = _hndl;
            m_ao = new ActiveObjectOnWindowMessages(true, _hndl);
        }

        private void DoSync(TVoidFunc _func) {
            m_ao.DoSync(_func, 2000);
        }

        /// <summary>
        /// Must run before AccessToolBar, AccessToolBarAsync or Dispose can reach a strip, since
        /// m_tb stays null until this job completes.
        /// </summary>
        protected void start() {
            DoSync(() => {
                m_tb = new MyToolStrip(this);
                m_tb.SuspendLayout();
                m_tb.AutoSize = true;
                m_tb.Stretch = false;
                m_tb.BackColor = SystemColors.Control;
                // This passes the host UserControl's handle, not the strip's. Reading Handle
                // creates that window on the active object's thread.
                on_create_control(m_tb.MyHandle);
                m_tb.PerformLayout();
                m_tb.ResumeLayout();
                // Dock is set last, after layout resumes. The override then copies the strip's
                // bounds to the host and reports DockStyle.Top through _DockChangedFinish.
                m_tb.Dock = DockStyle.Top;
            });
        }

        internal void _DockChangedStart(DockStyle _new) {
            on_dock_changed(_new, true);
        }
        internal void _DockChangedFinish(DockStyle _new) {
            on_dock_changed(_new, false);
        }

        private sealed class MyToolStrip : ToolStrip {
            private readonly UserControl m_layout;
            private readonly CustomToolBar m_owner;

            public MyToolStrip(CustomToolBar mOwner) {
                m_layout = new UserControl();
                m_owner = mOwner;
                m_layout.Controls.Add(this);
            }

            public IntPtr MyHandle {
                get { return m_layout.Handle; }
            }

            public override DockStyle Dock {
                get { return base.Dock; }
                set {
                    base.Dock = value;
                    // m_owner is null until the constructor body assigns it, so a Dock set made
                    // during base construction skips the bounds copy and the notification.
                    if (m_owner != null) {
                        m_layout.Bounds = Bounds;
                        m_owner._DockChangedFinish(value);
                    }
                }
            }
        }

        public void AddRef() {
            Interlocked.Increment(ref m_refs);
        }

        public bool Release() {
            // The && short-circuits, so Dispose runs only when this call brings the count to zero.
            // The result is true only if that Dispose call did the teardown.
            return 0 == Interlocked.Decrement(ref m_refs) && Dispose();
        }

        private volatile bool disposed;
        public bool Disposed { get { return disposed; } }

        protected virtual bool Dispose() {
            // A repeated call returns false and queues nothing.
            if (disposed) return false;
            disposed = true;

            // The active object is kept in a local because the field is cleared before the queued
            // job runs. The job disposes that object itself as its last step.
            var ao = m_ao;
            m_ao = null;

            if (ao != null)
                ao.DoAsync(() => {
                    if (m_tb != null)  {
                        // This passes the same host handle that on_create_control received.
                        on_destroy_control(m_tb.MyHandle);
                        m_tb.Dispose();
                    }
                    m_tb = null;
                    ao.Dispose();
                });

            return true;
        }

        void ICustomToolBar.AccessToolBar(ToolBarAction action) {
            DoSync(() => action(m_tb));
        }

        void ICustomToolBar.AccessToolBarAsync(ToolBarAction action)
        {
            // The job is queued without waiting. m_tb is passed as it is when the job runs, which
            // is null before start has finished or after teardown.
            m_ao.DoAsync(() => action(m_tb));
        }

        public bool Visible {
            set {
                if (value)
                    DoSync(()=>{ show_control(); });
                else
                    DoSync(()=>{ hide_control(); });
            }
        }
    }
}
