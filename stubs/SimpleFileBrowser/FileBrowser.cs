// Stand-in for Simple File Browser (SimpleFileBrowser): one open dialog at a time, answered by the host's
// pick and cancel commands (or a test) instead of a window.
namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode
        {
            Files,
            Folders
        }

        public delegate void OnSuccess(string[] paths);

        public delegate void OnCancel();

        private static OnSuccess onSuccess;
        private static OnCancel onCancel;

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files,
            bool allowMultiSelection = false, string initialPath = null, string initialFilename = null, string title = "Load",
            string loadButtonText = "Select")
        {
            FileBrowser.onSuccess = onSuccess;
            FileBrowser.onCancel = onCancel;
            return true;
        }

        public static void HideDialog(bool invokeCancelCallback = false)
        {
            OnCancel cancel = onCancel;
            Close();
            if (invokeCancelCallback)
            {
                cancel?.Invoke();
            }
        }

        /// <summary>
        /// The user picks these paths in the open dialog.
        /// </summary>
        public static void Pick(params string[] paths)
        {
            OnSuccess success = onSuccess;
            Close();
            success?.Invoke(paths);
        }

        private static void Close()
        {
            onSuccess = null;
            onCancel = null;
        }
    }
}
