// Stand-in for Caliburn.Micro 3's view location and binding (ViewLocator, ViewModelBinder and the
// View.Model and View.Context attached properties), doing what Rentalor's XAML relies on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelOrContextChanged));

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.RegisterAttached("Context", typeof(object), typeof(View), new PropertyMetadata(null, OnModelOrContextChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        public static object GetContext(DependencyObject d) => d.GetValue(ContextProperty);

        public static void SetContext(DependencyObject d, object value) => d.SetValue(ContextProperty, value);

        /// <summary>
        /// The view of a model, by name in the model's assembly: ...ViewModels.XViewModel gives
        /// ...Views.XView, and with a context ...Views.X.context.
        /// </summary>
        public static UIElement LocateForModel(object model, object context)
        {
            // A new view is made on each call; Caliburn.Micro's first reuses the view an
            // IViewAware model already holds for that context, and searches every assembly in
            // AssemblySource, not only the model's.
            var modelName = model.GetType().FullName.Replace(".ViewModels.", ".Views.");
            var baseName = modelName.EndsWith("ViewModel") ? modelName.Substring(0, modelName.Length - "Model".Length) : modelName;
            var viewName = context == null ? baseName : baseName.Substring(0, baseName.Length - "View".Length) + "." + context;
            var viewType = model.GetType().Assembly.GetType(viewName);
            return viewType == null
                ? new TextBlock { Text = "Cannot find view for " + model.GetType() + "." }
                : (UIElement)Activator.CreateInstance(viewType);
        }

        /// <summary>
        /// Makes the model the view's DataContext, attaches the view to it, and joins each named
        /// element of the view to the model member of that name.
        /// </summary>
        public static void Bind(object model, UIElement view, object context)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                return;
            }
            element.DataContext = model;
            (model as IViewAware)?.AttachView(view, context);

            var named = new List<FrameworkElement>();
            CollectNamed(element, element, named);
            foreach (var child in named)
            {
                BindByConvention(model, child);
            }
        }

        private static void CollectNamed(FrameworkElement view, DependencyObject parent, List<FrameworkElement> named)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                var element = child as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name) && ReferenceEquals(view.FindName(element.Name), element))
                {
                    named.Add(element);
                }
                CollectNamed(view, child, named);
            }
        }

        private static void BindByConvention(object model, FrameworkElement element)
        {
            var name = element.Name;
            var type = model.GetType();
            var method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);

            if (element is ButtonBase button && method != null)
            {
                // The button stays enabled; Caliburn.Micro's also joins its availability to a CanX
                // guard property or method.
                button.Click += (s, e) => method.Invoke(model, null);
            }
            else if (property == null)
            {
                return;
            }
            else if (element is TextBox)
            {
                element.SetBinding(TextBox.TextProperty, new Binding(name) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            }
            else if (element is TextBlock)
            {
                element.SetBinding(TextBlock.TextProperty, new Binding(name) { Mode = BindingMode.OneWay });
            }
            else if (element is ItemsControl items)
            {
                // A Selector gets only its ItemsSource here; Caliburn.Micro's also binds
                // SelectedItem to a matching Active or Selected property.
                element.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(name));
                if (items.ItemTemplate == null && string.IsNullOrEmpty(items.DisplayMemberPath))
                {
                    var itemView = new FrameworkElementFactory(typeof(ContentControl));
                    itemView.SetBinding(ModelProperty, new Binding());
                    items.ItemTemplate = new DataTemplate { VisualTree = itemView };
                }
            }
            else if (element is ContentControl)
            {
                element.SetBinding(ModelProperty, new Binding(name));
            }
        }

        /// <summary>
        /// Shows the model of View.Model through its located view, again whenever the model or the
        /// context changes.
        /// </summary>
        private static void OnModelOrContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = d as ContentControl;
            var model = GetModel(d);
            if (host == null)
            {
                return;
            }
            if (model == null)
            {
                host.Content = null;
                return;
            }
            var context = GetContext(d);
            var view = LocateForModel(model, context);
            Bind(model, view, context);
            host.Content = view;
        }
    }
}
