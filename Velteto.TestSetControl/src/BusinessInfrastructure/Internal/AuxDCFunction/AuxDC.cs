/*
 * Controls the test set's auxiliary DC output by sending text commands through the engine's task
 * queue and parsing the replies with SC helpers. Support is detected by asking for the configured
 * auxiliary DC count. The output is claimed with RequestAsync and freed with ReleaseAsync as the
 * AuxDC resource group, through the shared resource engine commands. Readings come back as an
 * AuxDCData snapshot holding the voltage and the output state.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AuxDCFunction
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class AuxDC : TestSetFunctionality, IAuxDC
    {
        private readonly ResourceEngineCommands resourceEngineCommands;

        public AuxDC(IEngine engine, ResourceEngineCommands resourceEngineCommands) : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
        }

        public async Task<bool> IsSupportedAsync()
        {
            VerifyAccess();

            Log.Default.Trace(Engine.TestSetId, nameof(AuxDC) + ":" + nameof(IsSupportedAsync));
            string[] result = SC.ParseResult(await Engine.EnqueueTask(client => client.Exec("out:aux:cfg?")).ConfigureAwait(false));
            // Only the first reply field is read: a count of zero or less, such as "0", reports no
            // support.
            int auxDCNumber = SC.ParseInt(result[0]);
            return auxDCNumber > 0;
        }

        public async Task RequestAsync()
        {
            VerifyAccess();

            Log.Default.Trace(Engine.TestSetId, nameof(AuxDC) + ":" + nameof(RequestAsync));
            await resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.AuxDC)).ConfigureAwait(false);
        }

        public override Task ReleaseAsync()
        {
            VerifyAccess();

            Log.Default.Trace(Engine.TestSetId, nameof(AuxDC) + ":" + nameof(ReleaseAsync));
            return resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.AuxDC));
        }

        public Task SetValueAsync(bool isOn, double voltage = 0)
        {
            Log.Default.Trace(Engine.TestSetId, nameof(AuxDC) + ":" + nameof(SetValueAsync) + ": {0} {1}", isOn, voltage);
            
            // Every command targets aux output 1, and all of them go out together in one queued
            // Exec call: the voltage first, then on or off.
            var commands = new List<string>
            {
                SC.Format("out:aux(1):a({0})", voltage),
                SC.Format("out:aux(1):{0}", isOn? "on":"off")
            };
            // Every test set type except Arco400 also gets def(0) appended after the on/off
            // command.
            if (Engine.TestSetId.TestSetType != TestSetType.Arco400)
            {
                commands.Add(SC.Format("out:aux(1):def(0)"));
            }
            return Engine.EnqueueTask(client => client.Exec(commands));
        }

        public Task<IAuxDCData> GetDataAsync()
        {
            Log.Default.Trace(Engine.TestSetId, nameof(AuxDC) + ":" + nameof(GetDataAsync));
            return Engine.EnqueueTask(client =>
            {
                // The reply is read as state, then voltage. Field 0 maps "on" to On, "restrained"
                // to OnButNotArmed and anything else to Off, and field 1 is parsed as the voltage.
                string[] result = SC.ParseResult(client.Exec("out:aux(1):a?"));
                return (IAuxDCData)new AuxDCData(SC.ParseDouble(result[1]), result[0] == "on" ? AuxDCOutputState.On:result[0] == "restrained" ? AuxDCOutputState.OnButNotArmed: AuxDCOutputState.Off);
            });
        }
    }

    internal sealed class AuxDCData : IAuxDCData
    {
        public AuxDCData(double voltage, AuxDCOutputState auxDCOutputState)
        {
            Voltage = voltage;
            AuxDCOutputState = auxDCOutputState;
        }

        public double Voltage { get; }
        public AuxDCOutputState AuxDCOutputState { get; }
    }
}
