/*
 * Three AuxDC output states, with OnButNotArmed between Off and On.
 */
namespace Velteto.CmcSwift.Applications.Services;

public enum AuxDCOutputState
{
    Off,
    OnButNotArmed,
    On,
}
