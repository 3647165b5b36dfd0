/*
 * Thin WPF helpers: a base window type, message boxes whose yes/no question is picked by a
 * Confirms value, and an extension that tells whether the caller is on the application's
 * dispatcher thread.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    public class BaseWindow : Window
    {
    }

    public enum Confirms { SubmitAllItems, RemoveSubmitted, CloseWindow }

    public static class MessageBoxHelper
    {
        //one question per value of Confirms, in its order
        private static readonly string[] Questions = { "确定提交全部订单吗？", "是否移除已提交的订单？", "确定退出吗？" };

        public static void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        public static void ShowDialogMessage(string message, string caption)
        {
            MessageBox.Show(message, caption ?? "错误");
        }

        public static bool Confirm(Confirms confirm)
        {
            // The enum value is cast to an index into Questions, so a Confirms value added without
            // a matching question throws IndexOutOfRangeException.
            return MessageBox.Show(Questions[(int)confirm], "确认", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }
    }
}

namespace JSON.GTA.Utilities
{
    public static class ApplicationExtensions
    {
        public static bool IsUIThread(this Application application)
        {
            return application.Dispatcher.CheckAccess();
        }
    }
}
