using System;

namespace Nightmare.REPO.Truck;

/// <summary>Charge earned and not yet applied, in percent of a full battery.</summary>
internal sealed class RechargeCredit
{
    internal double Percent { get; private set; }
    internal void Advance(float dt, float secondsForFull) => Percent += dt * 100d / secondsForFull;
    /// <summary>Never below zero, so the rounding epsilon in Update cannot leave a debt.</summary>
    internal void Spend(double percent) => Percent = Math.Max(0, Percent - percent);
    internal void Reset() => Percent = 0;
}
