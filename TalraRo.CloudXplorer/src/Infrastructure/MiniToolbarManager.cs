/*
 * Shows the ribbon's context popup near the mouse shortly after the list's selection changes or
 * the list is repopulated, but only if the last mouse button seen was the left one. Initialize
 * must be called first: it stores the ribbon, creates a 250 ms timer that stops itself on each
 * tick, installs an application-wide message filter that records mouse buttons, and registers with
 * the event broker. Each event restarts the timer, so a burst of changes yields one tick. If a
 * modifier key is held at that tick, showing waits for the next key-up on the form.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Windows.Forms;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Storage;

using RibbonLib;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export]
    internal class MiniToolbarManager : IMessageFilter
    {
        #region Properties

        public Ribbon Ribbon { get; private set; }

        private Timer Timer { get; set; }

        private MouseButtons LastMouseButton { get; set; }

        #endregion

        #region Public Methods

        public void Initialize(Ribbon ribbon)
        {
            if (ribbon == null)
            {
                throw new ArgumentNullException("ribbon");
            }

            this.Ribbon = ribbon;

            this.Timer = new Timer { Interval = 250 };
            this.Timer.Tick += TimerTick;

            Application.AddMessageFilter(this);
            // The filter is removed when the form closes, so it does not outlive the window.
            this.Ribbon.FindForm().FormClosed += delegate
            {
                Application.RemoveMessageFilter(this);
            };

            IoC.Resolve<Common.Events.IEventBroker>().Register(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x201: // WM_LBUTTONDOWN
                case 0x202: // WM_LBUTTONUP
                    this.LastMouseButton = MouseButtons.Left;
                    break;

                case 0x204: // WM_RBUTTONDOWN
                case 0x205: // WM_RBUTTONUP
                    this.LastMouseButton = MouseButtons.Right;
                    break;
            }

            // Returning false lets every message continue to its normal target; the filter only
            // observes.
            return false;
        }
        #endregion

        #region Private Methods

        void TimerTick(object sender, EventArgs e)
        {
            this.Timer.Stop();

            // Drops any key-up handler left from an earlier tick, so it is never attached twice.
            this.Ribbon.FindForm().KeyUp -= this.MainForm_KeyUp;

            var controller = IoC.Resolve<ListManager>();

            if (controller.IsLoading)
            {
                return;
            }

            var selectedItems = controller.SelectedItems;

            if (selectedItems == null || selectedItems.Length == 0)
            {
                return;
            }

            if (this.LastMouseButton.HasFlag(MouseButtons.Left) == false)
            {
                return;
            }

            // Don't show the mini toolbar if a modifier key is being pressed 
            if (Control.ModifierKeys != Keys.None)
            {
                // Defers showing until the key is released; MainForm_KeyUp detaches itself before
                // showing the toolbar.
                this.Ribbon.FindForm().KeyUp += this.MainForm_KeyUp;

                return;
            }

            this.ShowRibbonMiniToolbar();
        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            this.Ribbon.FindForm().KeyUp -= this.MainForm_KeyUp;
            this.ShowRibbonMiniToolbar();
        }

        private void ShowRibbonMiniToolbar()
        {
            Point p = Control.MousePosition;
            // Offsets the popup 8 pixels right and 1 pixel up from the cursor position.
            this.Ribbon.ShowContextPopup(999u, p.X + 8, p.Y - 1);
        }

        [EventSubscription("topic://ListManager.SelectedItemsChanged", typeof(OnPublisher))]
        [EventSubscription("topic://ListManager.Populated", typeof(OnPublisher))]
        public void ListManagerSelectedItemsChanged(object sender, EventArgs e)
        {
            this.Timer.Stop();
            this.Timer.Start();
        }
        #endregion
    }
}
