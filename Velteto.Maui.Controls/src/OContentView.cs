/*
 * A base view with typed lookups of named elements in its control template; the throwing variant
 * reports the name when nothing is found.
 */
namespace Velteto.Maui.Controls;

using System;
using Microsoft.Maui.Controls;

public abstract class OContentView : ContentView
{
    protected T GetTemplateChild<T>(string name) => (T)GetTemplateChild(name);

    protected T GetTemplateChildOrThrow<T>(string name)
    {
        var value = GetTemplateChild(name);
        if (value == null) throw new InvalidOperationException($"TemplateChild '{name}' not found.");
        return (T)value;
    }
}
