using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Velteto.Quantities;

/// <summary>
/// A check over several quantities: each quantity in the rule reports the rule's errors, and a change of any of them
/// validates the others again. The validate function returns the error texts, or null when all is valid.
/// </summary>
public sealed class QuantityValidationRule
{
    private readonly Func<ValidationContext, IEnumerable<string>?> validate;
    private readonly List<QuantityBase> quantities = [];

    private QuantityValidationRule(Func<ValidationContext, IEnumerable<string>?> validate)
    {
        this.validate = validate ?? throw new ArgumentNullException(nameof(validate));
    }

    public static QuantityValidationRule CreateAndAdd(Func<ValidationContext, IEnumerable<string>?> validate, params QuantityBase[] quantities)
    {
        var rule = new QuantityValidationRule(validate);
        rule.Add(quantities);
        return rule;
    }

    public void Add(params QuantityBase[] quantities)
    {
        foreach (QuantityBase quantity in quantities)
        {
            this.quantities.Add(quantity);
            quantity.AddRule(this);
        }
        this.ValidateOthers(null);
    }

    /// <summary>
    /// The removed quantities lose the rule's errors; the remaining ones are validated again.
    /// </summary>
    public void Remove(params QuantityBase[] quantities)
    {
        foreach (QuantityBase quantity in quantities)
        {
            if (this.quantities.Remove(quantity))
            {
                quantity.RemoveRule(this);
                quantity.Validate();
            }
        }
        this.ValidateOthers(null);
    }

    internal IEnumerable<string> Validate(ValidationContext context) => this.validate(context) ?? [];

    internal void ValidateOthers(QuantityBase? changed)
    {
        foreach (QuantityBase quantity in this.quantities.Where(x => x != changed).ToArray())
        {
            quantity.Validate();
        }
    }
}
