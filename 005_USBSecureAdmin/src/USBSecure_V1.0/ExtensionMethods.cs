/*
 * Adds a Refresh extension that synchronously runs an empty delegate on the element's dispatcher
 * at Render priority, so pending higher-priority work is processed first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.DirectoryServices.AccountManagement;

namespace USBSecure_V1._0
{
    public static class ExtensionMethods
    {
        private static Action EmptyDelegate = delegate() { };

        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyDelegate);
        }
    } 
}
