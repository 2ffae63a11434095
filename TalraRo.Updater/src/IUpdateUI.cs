/*
 * Contract for a wizard page's content: its title, finish state, Back/Next/Cancel visibility and
 * enabled state, plus initialize and cancel hooks.
 */
using System.Windows.Forms;

namespace TalraRo.Updater.UI
{
    internal interface IUpdateUI
    {
        string Text { get; }

        bool IsFinish { get; }

        bool IsBackButtonEnabled { get; }      

        bool IsCancelButtonVisible { get; }

        bool IsCancelButtonEnabled { get; }

        bool IsNextButtonVisible { get; }

        bool IsNextButtonEnabled { get; }

        void Initialize();

        void Cancel();
    }
}
