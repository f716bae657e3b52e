/*
 * Progress event data: the label the sequence is at, plus step and loop counters. The constructor
 * takes step before loop.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class SequenceProgressChangedEventArgs : EventArgs
    {
        public SequenceProgressChangedEventArgs(ISequenceLabel currentLabel, int step, int loop)
        {
            CurrentLabel = currentLabel;
            Step = step;
            Loop = loop;
        }

        public ISequenceLabel CurrentLabel { get; }
        public int Loop { get; }
        public int Step { get; }
    }
}
