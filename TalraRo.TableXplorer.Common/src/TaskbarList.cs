using System;
using System.Runtime.InteropServices;

namespace TalraRo.TableXplorer.Common
{
    public class TaskbarList
    {
        /// <summary>
        /// Registered once per process. A window receives this message when its taskbar button has
        /// been created.
        /// </summary>
        public static readonly int TaskbarButtonCreatedMessage = NativeMethods.RegisterWindowMessage("TaskbarButtonCreated");
        private NativeMethods.ITaskbarList3 instance;

        public TaskbarList() { }

        public void Initialize()
        {
            // Before Windows 7, or after any failure to create or initialize the COM object,
            // instance stays null and every other method does nothing.
            if (!OSVersionHelper.IsWindows7OrLater)
                return;
            try {
                instance = (NativeMethods.ITaskbarList3) new CoTaskbarList();
                instance.HrInit();
            }
            catch {
                instance = null;
            }
        }

        /// <summary>
        /// TaskbarState values are cast directly to TbpFlag, so the two enums must keep matching
        /// values.
        /// </summary>
        public void SetState(HandleRef hwnd, TaskbarState state)
        {
            if (instance != null)
                instance.SetProgressState(hwnd, (NativeMethods.TbpFlag) state);
        }

        /// <summary>
        /// The counts are converted to unsigned values, so callers pass non-negative numbers.
        /// </summary>
        public void SetValue(HandleRef hwnd, long completed, long total)
        {
            if (instance != null)
                instance.SetProgressValue(hwnd, (ulong) completed, (ulong) total);
        }

        public void Release(HandleRef hwnd)
        {
            if (instance != null) {
                // Clears the progress on the taskbar button before the COM object is released.
                // Setting instance to null makes later calls do nothing and lets Initialize create
                // a new object.
                SetState(hwnd, TaskbarState.NoProgress);
                Marshal.FinalReleaseComObject(instance);
                instance = null;
            }
        }
    }

    /// <summary>
    /// A progress state that is displayed in the taskbar.
    /// </summary>
    public enum TaskbarState
    {
        /// <summary>
        /// No progress, taskbar is empty
        /// </summary>
        NoProgress = 0,
        /// <summary>
        /// Indeterminate. 
        /// The indeterminate state indicates activity without specifying what proportion of the progress is complete. 
        /// Progress is taking place, but there is no prediction as to how long the operation will take.
        /// </summary>
        Indeterminate = 1,
        /// <summary>
        /// Normal. 
        /// The progress indicator grows in size from left to right in proportion to the estimated amount of the operation completed. 
        /// This is a determinate progress indicator; a prediction is being made as to the duration of the operation.
        /// </summary>
        Normal = 2,
        /// <summary>
        /// Error.
        /// The progress indicator turns red to show that an error has occurred in one of the windows that is broadcasting progress. 
        /// This is a determinate state. 
        /// If the progress indicator is in the indeterminate state, it switches to a red determinate display of a generic percentage not indicative of actual progress.
        /// </summary>
        Error = 4,
        /// <summary>
        /// Paused.
        /// The progress indicator turns yellow to show that progress is currently stopped in one of the windows but can be resumed by a user action, 
        /// for example clicking a 'resume' button in the window. 
        /// This is a determinate state. 
        /// If the progress indicator is in the indeterminate state, it switches to a yellow determinate display of a generic percentage not indicative of actual progress.
        /// </summary>
        Paused = 8
    }
}
