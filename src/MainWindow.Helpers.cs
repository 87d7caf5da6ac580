/*
 * Helpers for the main window: a factory for green check or red X marks that show pass/fail
 * results, and a click handler that deletes a history entry and reloads the history grid. The file
 * also declares structs laid out like the Win32 MINMAXINFO, MONITORINFO, POINT and RECT types for
 * native window calls. The audit step names are read once from SeoEngineService.
 */
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using HtmlAgilityPack;
using Ultimate_SEO_Checker.Models;
using Ultimate_SEO_Checker.Services;
using Ultimate_SEO_Checker.Views;
using System.Windows.Controls.Ribbon;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using Microsoft.Win32;

namespace Ultimate_SEO_Checker
{
    public partial class MainWindow : Window
    {
        private static readonly string[] AuditStepsList = SeoEngineService.AuditSteps;

        /// <summary>
        /// Creates a pass/fail indicator — a check mark for passed items,
        /// an X for failed items.
        /// </summary>
        internal static System.Windows.Controls.TextBlock CreatePassFailMark(bool ok)
        {
            // A new TextBlock and brush are built on each call because a WPF element can have only
            // one parent. True gives a green check and false gives a red X.
            return new System.Windows.Controls.TextBlock
            {
                Text = ok ? "✓" : "✕",
                FontSize = 13.5,
                FontWeight = System.Windows.FontWeights.Bold,
                Foreground = new System.Windows.Media.SolidColorBrush(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(ok ? "#10b981" : "#ef4444")),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
        }

        private async void DeleteHistory_Click(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled stops it from bubbling, so ancestor elements don't
            // also react to this click.
            e.Handled = true;
            // The button stays disabled while the delete and refresh are awaited, so repeated
            // clicks can't start a second delete. The finally block re-enables it even if either
            // call throws.
            if (sender is Button b) b.IsEnabled = false;
            try
            {
                // The sender's Tag is checked first, then the event source's Tag. A HistoryEntry
                // is deleted by both Id and DbId, a string Tag on the sender is deleted by that id
                // alone, and any other Tag does nothing.
                if (((sender as FrameworkElement)?.Tag ?? (e.Source as FrameworkElement)?.Tag) is HistoryEntry entry)
                {
                    await HistoryService.Instance.DeleteEntryAsync(entry.Id, entry.DbId);
                    await RefreshHistoryGridAsync();
                }
                else if ((sender as FrameworkElement)?.Tag is string id)
                {
                    await HistoryService.Instance.DeleteEntryAsync(id);
                    await RefreshHistoryGridAsync();
                }
            }
            finally
            {
                if (sender is Button b2) b2.IsEnabled = true;
            }
        }

        /// <summary>
        /// C# structs use sequential layout by default, so these fields must keep the native
        /// struct's order.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private struct MONITORINFO
        {
            /// <summary>
            /// The native GetMonitorInfo call expects cbSize to hold the struct's marshalled size
            /// before the call.
            /// </summary>
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        public struct POINT
        {
            public int X;
            public int Y;
        }

        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
