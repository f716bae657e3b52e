/*
 * Lets callers react to a Xamarin.Forms element gaining or losing its native renderer as a
 * loaded/unloaded signal. The proxy watches PropertyChanged for Renderer and asks a platform
 * resolver whether a renderer currently exists.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Services
{
    public static class ViewLifecycleHelper
    {
        /// <summary>
        /// The resolver is looked up in the DependencyService only on first use, so platform
        /// registration must have happened before any Renderer change fires.
        /// </summary>
        private static readonly Lazy<IRendererResolver> rendererResolver = new Lazy<IRendererResolver>(() => DependencyService.Resolve<IRendererResolver>());

        /// <summary>
        /// The caller owns the returned handle and must dispose it to detach the handler; otherwise
        /// the element keeps the proxy and its callbacks alive.
        /// </summary>
        public static IDisposable AddLoadEvents(VisualElement element, Action loaded, Action unloaded)
        {
            return new LoadedEventsProxy(element, loaded, unloaded);
        }

        private sealed class LoadedEventsProxy : IDisposable
        {
            private readonly VisualElement element;
            private readonly Action loaded;
            private readonly Action unloaded;

            public LoadedEventsProxy(VisualElement element, Action loaded, Action unloaded)
            {
                this.element = element;
                this.loaded = loaded;
                this.unloaded = unloaded;
                element.PropertyChanged += ElementPropertyChangedHandler;
            }

            public void Dispose()
            {
                element.PropertyChanged -= ElementPropertyChangedHandler;
            }

            private void ElementPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(VisualElement.Renderer))
                {
                    // A null renderer is treated as unloaded and any non-null renderer as loaded,
                    // so repeated Renderer changes can invoke the same callback more than once.
                    if (rendererResolver.Value.GetRenderer(element) == null)
                    {
                        unloaded?.Invoke();
                    }
                    else
                    {
                        loaded?.Invoke();
                    }
                }
            }
        }
    }
}
