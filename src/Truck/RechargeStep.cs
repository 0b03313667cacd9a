using System;

namespace Nightmare.REPO.Truck;

internal static class RechargeStep
{
    /// <summary>
    /// The next whole bar above the level, at most bars: 30 % of 4 bars gives 2. A level a rounding
    /// step below a bar counts as on it, so a synced bar is not charged twice. A negative level gives
    /// 0 or less, which Update skips.
    /// </summary>
    internal static int Target(float percent, int bars) => Math.Min(bars, (int)Math.Floor(percent * bars / 100d + 1e-4) + 1);
}
