/*
 * Checks on the host dispatcher that an OButton whose command cannot execute is disabled, and
 * becomes enabled again once its Command is set to null.
 */
using MauiHost;
using Microsoft.Maui.Controls;
using Velteto.Maui.Controls;
using Xunit;

namespace Velteto.CmcSwift.Tests.Controls;

public class OButtonTests
{
    [Fact]
    public async Task A_command_that_cannot_run_disables_the_button_until_it_is_taken_away()
    {
        await HostDispatcher.Start().DispatchAsync(() =>
        {
            var button = new OButton { Command = new Command(() => { }, () => false) };
            Assert.False(button.IsEnabled);

            button.Command = null;
            Assert.True(button.IsEnabled);
        });
    }
}
