using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System.Windows.Media;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public partial class RootView : Window
    {
        private bool _userClicked;

        #region Constructor
        public RootView()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Event Handlers
        // To Calculate the Height and Width based on Current Screen Resolution
        private void RootViewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Resizing logic
            ResizeWindowWithinCurrentScreen();

            // Adjust flow direction of Window based on App Design Culture
            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                // The direction is only ever set to right-to-left here and is never reset.
                FlowDirection = FlowDirection.RightToLeft;
            }

            // Rounded corners
            WindowHelper.SetRoundedCorners(this);
            // Dark title bar
            WindowHelper.SetDarkModeTitleBar(this);
            // SystemEvents is static and holds the window through this handler, so it is removed
            // on unload.
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

            // Adjust the Scroll bar margins
            if (ScrollView.Template.FindName("PART_VerticalScrollBar", ScrollView) is ScrollBar verticalScrollBar)
            {
                verticalScrollBar.Margin = new Thickness(0, 0, 4, 0);
            }
            if (ScrollView.Template.FindName("PART_HorizontalScrollBar", ScrollView) is ScrollBar horizontalScrollBar)
            {
                horizontalScrollBar.Margin = new Thickness(0, 0, 0, 4);
            }

            // Add listener so that we can fix sizing problems of the content when it is changed
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl));
            // AddValueChanged keeps ContentView and this handler referenced until
            // RemoveValueChanged in Unloaded.
            dpd.AddValueChanged(ContentView, ContentView_ContentChanged);
        }

        private void RootViewWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;

            // Remove listener for content window fixer
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl));
            dpd.RemoveValueChanged(ContentView, ContentView_ContentChanged);
        }

        private void ResizeWindowWithinCurrentScreen()
        {
            var currentScreen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);

            if (currentScreen == null)
            {
                return;
            }

            var source = PresentationSource.FromVisual(this);
            if (source == null || source.CompositionTarget == null)
            {
                return;
            }

            // TransformFromDevice maps the screen's physical pixels into WPF device-independent
            // units. For example, at 150% scaling a working-area right edge of 2880 pixels becomes
            // 1920 units.
            var transformFromDevice = source.CompositionTarget.TransformFromDevice;

            var areaTopLeft = transformFromDevice.Transform(new Point(currentScreen.WorkingArea.Left, currentScreen.WorkingArea.Top));
            var areaBottomRight = transformFromDevice.Transform(new Point(currentScreen.WorkingArea.Right, currentScreen.WorkingArea.Bottom));

            // The 10-unit gap keeps the window off the working-area edges.
            if (Left < areaTopLeft.X)
            {
                Left = areaTopLeft.X + 10;
            }
            if (Top < areaTopLeft.Y)
            {
                Top = areaTopLeft.Y + 10;
            }
            // Left and Top are corrected first, so this size check uses the moved position.
            // ActualWidth is read but Width is written. For example, with a right edge of 1920,
            // Left 1000 and ActualWidth 1200, Width becomes 910.
            if (Left + ActualWidth > areaBottomRight.X)
            {
                Width = areaBottomRight.X - Left - 10;
            }
            if (Top + ActualHeight > areaBottomRight.Y)
            {
                Height = areaBottomRight.Y - Top - 10;
            }
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            WindowHelper.SetDarkModeTitleBar(this);
        }

        // Hide the window instead of closing it just to prevent apps being called with event subscription more than once
        // Source: https://github.com/canton7/Stylet/wiki/InversionOfControl
        private void RootViewWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and hiding keeps the same window instance alive for later reuse.
            e.Cancel = true;
            Hide();
            // This lets the view model deactivate as if the window had closed.
            ScreenHelper.TryDeactivate(DataContext);
        }

        // Disable the scroll after mouse clicks
        private void RequestBringIntoViewHandler(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops the ScrollViewer from jumping to a clicked or
            // focused element.
            e.Handled = true;
        }

        private void HamburgerMenuControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing was deselected on the first selection, so skipping it keeps RemovedItems[0]
            // valid below.
            if (e.RemovedItems.Count > 0)
            {
                if (sender is HamburgerMenuListBox menuControl)
                {
                    // If the current selectedItem does not exist within the current lists of items
                    //      then it is assumed that the list of items has been refreshed
                    if (!menuControl.Items.Contains(menuControl.SelectedItem))
                    {
                        // Need to reactivate the previously assigned selectedItem to be the menu.SelectedItem
                        //      and restore the image of the previouslySelected item
                        menuControl.SelectedItem = e.RemovedItems[0];
                    }

                    // Set the SelectedThumbnail to the newly selected item
                    if (menuControl.SelectedItem is MenuItem selectedItem)
                    {
                        selectedItem.Thumbnail = selectedItem.SelectedThumbnail;
                        // Need to restore the normal thumbnail for the item previously selected
                        if (e.RemovedItems[0] is MenuItem previousSelectedItem && previousSelectedItem != selectedItem)
                        {
                            previousSelectedItem.Thumbnail = previousSelectedItem.NormalThumbnail;
                        }
                    }
                }
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Grid grid)
            {
                // This is an exact type match, so containers derived from ListBoxItem are not
                // found.
                var item = grid.GetAncestors().FirstOrDefault(a => a.GetType() == typeof(ListBoxItem));
                var selectedMenuItem = HamburgerMenuControl.SelectedItem as MenuItem;

                // The selected item keeps its selected icon while hovered.
                if (item is ListBoxItem hoveredItem && hoveredItem.DataContext is MenuItem hoveredMenuItem && hoveredMenuItem != selectedMenuItem)
                {
                    hoveredMenuItem.Thumbnail = hoveredMenuItem.HoverThumbnail;
                }
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Grid grid)
            {
                var item = grid.GetAncestors().FirstOrDefault(a => a.GetType() == typeof(ListBoxItem));
                var selectedMenuItem = HamburgerMenuControl.SelectedItem as MenuItem;

                // Return to the normal menu item icon
                if (item is ListBoxItem hoveredItem && hoveredItem.DataContext is MenuItem hoveredMenuItem && hoveredMenuItem != selectedMenuItem)
                {
                    hoveredMenuItem.Thumbnail = hoveredMenuItem.NormalThumbnail;
                }
            }
        }

        // Register any "Keyboard Press" action for the options menu
        private void OptionsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter on a focused option item runs its command.
            if (sender is HamburgerMenuListBox menuControl &&
                menuControl.Name == "OptionsListView" &&
                menuControl.IsKeyboardFocusWithin &&
                e.Key == Key.Enter &&
                Keyboard.FocusedElement is ListBoxItem selectedOptionItem &&
                selectedOptionItem.DataContext is OptionsMenuItem optionsMenuItem)
            {
                optionsMenuItem.OptionsCommand.Execute(null);
            }
        }

        private void OptionsListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // This flag lets only mouse selections run a command, not selections made in code
                // or by keyboard.
                _userClicked = true;
            }
        }

        private void OptionsListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The click's selection has been handled by now, so a click that selected nothing
            // leaves no flag for a later selection made in code or by keyboard.
            _userClicked = false;
        }

        private void OptionsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_userClicked && sender is HamburgerMenuListBox menuControl && menuControl.Name == "OptionsListView")
            {
                if (menuControl.SelectedItem is OptionsMenuItem selectedOptionItem)
                {
                    selectedOptionItem.OptionsCommand.Execute(null);
                    // It is cleared after a command ran, and on mouse up when the click selected
                    // nothing.
                    _userClicked = false;
                    // Clearing the selection lets the next click on the same item run it again.
                    menuControl.SelectedItem = null;
                }
            }
        }

        // Method to handle the issue of background window minimizing 
        // when user tries with maximize button available in the Taskbar
        private void RootViewWindow_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Handling this in the tunnel phase means no element in the window receives
            // MouseDoubleClick.
            e.Handled = true;
        }

        // Just to fix VerticalScrollBar if it appears but not visible
        private void RootViewWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CheckScrollView();
        }

        // Just to fix VerticalScrollBar if it appears but not visible
        private void ContentView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CheckScrollView();
        }

        // Just to fix sizing issue if the content break minimum width constraint set
        private void ContentView_ContentChanged(object sender, EventArgs e)
        {
            CheckScrollView();
            // New content starts at the top-left instead of keeping the old scroll offset.
            ScrollView.ScrollToTop();
            ScrollView.ScrollToLeftEnd();
        }

        // To fix sizing issue if the content break minimum width constraint set
        private void CheckScrollView()
        {
            var contentObj = ContentView.Content;
            if (contentObj != null)
            {
                // Fix the content's size when the the minimum width is broken or if the vertical scrollbar appeared to take space
                if (contentObj is UserControl child)
                {
                    double minContentWidth = child.MinWidth;

                    // A MinWidth of 0, the default, leaves the content's width untouched.
                    if (minContentWidth > 0)
                    {
                        // 12 units are reserved for the vertical scroll bar only when the content
                        // is taller than the viewport. For example, with a viewport width of 800,
                        // margins totalling 20 and a bar present: MinWidth 700 gives Width 768
                        // with no horizontal scrolling, while MinWidth 780 keeps 780 and allows
                        // horizontal scrolling.
                        int scrollSpace = ScrollView.ActualHeight < child.ActualHeight ? 12 : 0;
                        double horizontalMargin = child.Margin.Left + child.Margin.Right;

                        if (ScrollView.ActualWidth - scrollSpace < minContentWidth + horizontalMargin)
                        {
                            child.Width = minContentWidth;
                            ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        }
                        else
                        {
                            child.Width = ScrollView.ActualWidth - horizontalMargin - scrollSpace;
                            ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }

                }
            }
        }
        #endregion Event Handlers

        internal Grid GetChildWindowContainer() => ChildWindowContainer;
    }
}
