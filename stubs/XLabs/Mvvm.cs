// Replacement of XLabs.Forms.Mvvm (XLabs is not served by NuGet here): the view model base and the
// factory that pairs each registered view with its view model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using XLabs.Ioc;

namespace XLabs.Forms.Mvvm
{
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The navigation of the page this view model is bound to.</summary>
        public INavigation Navigation { get; set; }

        /// <summary>With no name, or "", every binding on this view model is refreshed.</summary>
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        public virtual void OnViewAppearing()
        {
        }

        public virtual void OnViewDisappearing()
        {
        }
    }

    public static class ViewFactory
    {
        private static readonly Dictionary<Type, Type> views = new Dictionary<Type, Type>();

        public static void Register<TView, TViewModel>() where TView : Page where TViewModel : ViewModel
        {
            views[typeof(TViewModel)] = typeof(TView);
        }

        public static object CreatePage<TViewModel, TPage>() where TViewModel : class where TPage : class
        {
            return (TPage)CreatePage(typeof(TViewModel));
        }

        /// <summary>
        /// Makes the registered view and its view model, whose constructor services come from the
        /// Resolver; the view model is the page's BindingContext and hears each Appearing.
        /// </summary>
        public static object CreatePage(Type viewModelType)
        {
            if (viewModelType == null)
                throw new ArgumentNullException(nameof(viewModelType));
            if (!views.TryGetValue(viewModelType, out var viewType))
                throw new InvalidOperationException("No view registered for " + viewModelType.Name);

            var page = (Page)Activator.CreateInstance(viewType);
            var constructor = viewModelType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var args = constructor.GetParameters().Select(p => Resolver.Resolve(p.ParameterType)).ToArray();
            var viewModel = (ViewModel)constructor.Invoke(args);

            viewModel.Navigation = page.Navigation;
            page.BindingContext = viewModel;
            page.Appearing += (s, e) => viewModel.OnViewAppearing();
            page.Disappearing += (s, e) => viewModel.OnViewDisappearing();
            return page;
        }
    }
}
