/*
 * Turns clicks on the two named parts of its template, a main button and a drop-down button, into
 * this control's own bubbling MainButtonClick and DropDownMenuClick events. Each part is given a
 * static routed command that every instance shares. Each instance adds its own command bindings
 * when its template is applied, so a command fired inside one control's template is handled by
 * that control as it bubbles up. Four dependency properties hold drop-down settings, with defaults
 * set at registration.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TruCheckUSB
{
    public class SplitButton : ImageButton
    {
        #region Commands, Events and Dependency Properties

        /// <summary>
        /// These are static, so one command object serves every SplitButton. Which control reacts
        /// is decided by routing from the clicked part up to the nearest element whose
        /// CommandBindings handle the command.
        /// </summary>
        protected static RoutedCommand MainButtonCmd = new RoutedCommand();
        protected static RoutedCommand DropDownButtonCmd = new RoutedCommand();

        // Routed Event
        public static readonly RoutedEvent DropDownMenuClickEvent = EventManager.RegisterRoutedEvent("DropDownMenuClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitButton));

        /// <summary>
        /// Both events bubble, so a handler attached on any ancestor element also receives clicks
        /// from this control.
        /// </summary>
        public static readonly RoutedEvent MainButtonClickEvent = EventManager.RegisterRoutedEvent("MainButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitButton));


        // Dependency Properties
        public static readonly DependencyProperty AllowDropDownProperty =
            DependencyProperty.Register("AllowDropDown", typeof(bool), typeof(SplitButton),
          new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty DropDownContextMenuProperty =
            DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu), typeof(SplitButton),
          new UIPropertyMetadata(null));

        public static readonly DependencyProperty DropDownPartVisibleProperty =
            DependencyProperty.Register("DropDownPartVisible", typeof(Visibility), typeof(SplitButton),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty DropDownPartIsEnabledProperty =
            DependencyProperty.Register("DropDownPartIsEnabled", typeof(bool), typeof(SplitButton),
            new FrameworkPropertyMetadata(true));

        static SplitButton()
        {
            // Makes WPF look up the default style, and with it the template holding the named
            // parts, by the SplitButton type rather than the ImageButton type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        #endregion Commands, Events and Dependency Properties

        #region Functions

        #region Methods to set up Command bindings

        /// <summary>
        /// Ties each static command to this instance's handlers. Without these bindings a click on
        /// a part would reach no handler and no event would be raised.
        /// </summary>
        private void SetUpBindingCommands()
        {
            CommandBinding dec1 = new CommandBinding(SplitButton.MainButtonCmd, MainButtonCmdExecute, MainButtonCmdCanExecute);
            CommandBinding dec2 = new CommandBinding(SplitButton.DropDownButtonCmd, DropDownButtonCmdExecute, DropDownButtonCmdCanExecute);

            CommandBindings.Add(dec1);
            CommandBindings.Add(dec2);
        }

        #endregion Methods to set up Command bindings

        #region Overriden methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetUpBindingCommands();

            // Assign the Button's Command propertyto the Command we defined here.
            if (Template != null)
            {
                // Parts are found by name. A template lacking a part, or holding a non-Button
                // element under that name, leaves that part without a command, so its clicks raise
                // nothing here.
                Button buttonPart = Template.FindName("ButtonPart", this) as Button;
                if (buttonPart != null)
                {
                    buttonPart.Command = SplitButton.MainButtonCmd;
                }
                Button dropBtn = Template.FindName("DropDownPart", this) as Button;
                if (dropBtn != null)
                {
                    dropBtn.Command = SplitButton.DropDownButtonCmd;
                }
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Marks every mouse-down reaching this control as handled, so parents do not see it as
            // a bubbling MouseDown.
            e.Handled = true;

        }

        #endregion Overriden methods

        #endregion Functions

        #region Methods

        #region Command Handlers

        private void MainButtonCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true, so the part buttons bound to this command stay enabled as far as the
            // command system is concerned.
            e.CanExecute = true;
        }

        private void MainButtonCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The toggle happens before the event is raised, so a MainButtonClick handler reading
            // IsChecked sees the new value: false before the click reads as true inside the
            // handler.
            IsChecked = !IsChecked;
            // Marking the command handled stops it routing further up to any outer binding of the
            // same command.
            e.Handled = true;

            OnMainButtonClick();
        }

        private void DropDownButtonCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DropDownButtonCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike the main part, the drop-down part leaves IsChecked unchanged.
            e.Handled = true;

            OnDropDownMenuClick();
        }

        #endregion Command Handlers

        void dropBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnDropDownMenuClick();
        }

        #region Routed events

        public event RoutedEventHandler DropDownMenuClick
        {
            add { AddHandler(DropDownMenuClickEvent, value); }
            remove { RemoveHandler(DropDownMenuClickEvent, value); }
        }

        protected virtual void OnDropDownMenuClick()
        {
            // No source is set here, so RaiseEvent uses this control as the source, and handlers
            // see the SplitButton rather than the inner part.
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            if (DropDownMenuClickEvent != null)
            {
                newEventArgs.RoutedEvent = SplitButton.DropDownMenuClickEvent;
                RaiseEvent(newEventArgs);
            }
        }

        //Main button part
        public event RoutedEventHandler MainButtonClick
        {
            add { AddHandler(MainButtonClickEvent, value); }
            remove { RemoveHandler(MainButtonClickEvent, value); }
        }

        protected virtual void OnMainButtonClick()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs();
            if (MainButtonClickEvent != null)
            {
                newEventArgs.RoutedEvent = SplitButton.MainButtonClickEvent;
                RaiseEvent(newEventArgs);
            }
        }
        #endregion Routed events

        #region Dependency Properties

        /// <summary>
        /// The registered defaults are false here, Visible for DropDownPartVisible, true for
        /// DropDownPartIsEnabled and null for DropDownContextMenu.
        /// </summary>
        public bool AllowDropDown
        {
            get { return (bool)GetValue(SplitButton.AllowDropDownProperty); }
            set { SetValue(SplitButton.AllowDropDownProperty, value); }
        }

        public ContextMenu DropDownContextMenu
        {
            // Uses "as" rather than a cast, so an unset value reads back as null instead of
            // throwing.
            get { return (GetValue(SplitButton.DropDownContextMenuProperty) as ContextMenu); }
            set { SetValue(SplitButton.DropDownContextMenuProperty, value); }
        }

        public Visibility DropDownPartVisible
        {
            get { return (Visibility)GetValue(SplitButton.DropDownPartVisibleProperty); }
            set { SetValue(SplitButton.DropDownPartVisibleProperty, value); }
        }

        public bool DropDownPartIsEnabled
        {
            get { return (bool)GetValue(SplitButton.DropDownPartIsEnabledProperty); }
            set { SetValue(SplitButton.DropDownPartIsEnabledProperty, value); }
        }

        #endregion Dependency Properties

        #endregion Methods
    }
}
