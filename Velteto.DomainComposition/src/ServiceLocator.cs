/*
 * Registers services per owner object and resolves them by walking the owner's parent chain, so a
 * child sees services added to any ancestor. All state lives in a static ConditionalWeakTable
 * keyed by owner reference, so it holds no strong reference to the owner, and an owner's entries
 * go away once the owner is collected. Add registers a service, TryGet searches the context and
 * then each Parent until null, and Get wraps TryGet and throws on a miss.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Velteto.DomainComposition;

public static class ServiceLocator
{
    private static readonly ConditionalWeakTable<IParentProvider, List<(Type serviceType, object service)>> weakTable = new(); //ConditionalWeakTable does not use Object.Equals or the == operator, it only compares object references.

    public static TService Get<TService>(IParentProvider context) where TService : class
    {
        TService? service = TryGet<TService>(context);
        if (service is null) throw new InvalidOperationException($"Service not found: {typeof(TService)}");
        return service;
    }

    public static TService? TryGet<TService>(IParentProvider context) where TService : class
    {
        ArgumentNullException.ThrowIfNull(context, nameof(context));

        //---
        Type type = typeof(TService);
        IParentProvider? currentContext = context;
        do
        {
            // The nearest registration wins: the loop returns at the first hit, so a service on
            // the context shadows one of the same type on an ancestor.
            if (weakTable.TryGetValue(currentContext, out List<(Type serviceType, object service)>? list) && list.TryGetValue(type, out object? value)) return (TService)value;
            currentContext = currentContext.Parent;
        } while (currentContext is not null);

        return default;
    }

    public static void Add<TService>(IParentProvider owner, TService service) where TService : class
    {
        ArgumentNullException.ThrowIfNull(owner, nameof(owner));
        ArgumentNullException.ThrowIfNull(service, nameof(service));

        //---
        Type key = typeof(TService);
        List<(Type serviceType, object service)> list = weakTable.GetOrCreateValue(owner);
        // The key is the generic type argument, not the runtime type, so Add<Base>(x) and
        // Add<Derived>(x) can each succeed once per owner.
        if (list.TryGetValue(key, out _)) throw new InvalidOperationException("Service is already registered: " + key);
        list.Add((key, service));
    }

    private static bool TryGetValue<T>(this IEnumerable<(Type serviceType, T service)> list, Type key, [NotNullWhen(true)] out T? value) where T : class
    {
        (Type? serviceType, T? service) = list.FirstOrDefault(x => x.serviceType == key);
        value = service;
        return serviceType is not null;
    }
}
