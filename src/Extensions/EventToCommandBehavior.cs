/*
 * Connects a named event on an element to a bound command. On attach, it looks the event up by
 * reflection and hooks a plain EventHandler to it. When the event fires, it passes the event args
 * to Command if CanExecute allows. The behavior copies its element's binding context and follows
 * later changes, so a Command binding set in markup resolves against the same view model as the
 * element. Detaching unhooks both handlers.
 */
using System.Reflection;
using System.Windows.Input;

namespace LookupsMobileAppV2.Extensions
{
    /// <summary>
    /// Runs Command when the attached element raises the event named EventName.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private VisualElement associatedObject;

        private EventInfo eventInfo;

        private Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // EventName is read only here, at attach, so it must already be set; an unknown name
            // throws.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event named '{EventName}'.");
            // AddEventHandler accepts this delegate only for events of the plain EventHandler
            // type. It is kept so that detach removes the very same delegate.
            handler = new EventHandler(OnEvent);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject.BindingContext;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            // The event args serve as both the CanExecute argument and the Execute parameter; with
            // no command, nothing runs.
            if (Command?.CanExecute(e) == true)
            {
                Command.Execute(e);
            }
        }
    }
}
