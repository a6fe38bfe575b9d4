// Stand-in for Prism (Prism.Wpf / Prism.Core): view-model autowiring by naming convention.
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace Prism.Mvvm
{
    /// <summary>
    /// Attached property that, when set to true, gives a view its view model as DataContext.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool?)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        /// <summary>
        /// Autowires a view (the shell, a dialog's content) that has neither a DataContext nor an
        /// explicit AutoWireViewModel value.
        /// </summary>
        internal static void AutoWireIfUnset(FrameworkElement view)
        {
            if (view.DataContext == null && GetAutoWireViewModel(view) == null)
            {
                SetAutoWireViewModel(view, true);
            }
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is true && d is FrameworkElement)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(d, (view, viewModel) => ((FrameworkElement)view).DataContext = viewModel);
            }
        }
    }

    /// <summary>
    /// Finds a view's view model: an explicit registration first, else X.Views.FooView maps to
    /// X.ViewModels.FooViewModel (and Foo to FooViewModel) in the view's assembly. The factory
    /// builds it; PrismApplicationBase points the factory at the container.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly ConcurrentDictionary<Type, Type> _viewModelTypes = new ConcurrentDictionary<Type, Type>();
        private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        public static void Register(Type viewType, Type viewModelType)
        {
            _viewModelTypes[viewType] = viewModelType;
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            Type viewType = view.GetType();
            if (!_viewModelTypes.TryGetValue(viewType, out Type viewModelType))
            {
                string name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                viewModelType = viewType.Assembly.GetType(name + (name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel"));
            }
            if (viewModelType != null)
            {
                setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
            }
        }
    }
}
