/*
 * Unit checks of the pure rules the jobs use: the bar a charge aims for, charge credit, valid
 * player ids and their text form, allowed items, config keys for saves, and translation. Several
 * tests set the static CoreApi.Language, which stays set afterwards.
 */
using Nightmare.REPO.Core; using Nightmare.REPO.Localization; using Nightmare.REPO.Truck;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Theory]
    [InlineData(30f, 2)] [InlineData(25f, 2)] [InlineData(24.99999f, 2)] [InlineData(0f, 1)] [InlineData(99f, 4)] [InlineData(100f, 4)]
    public void Targets_the_next_whole_bar_at_most_the_last(float percent, int bar) => Assert.Equal(bar, RechargeStep.Target(percent, 4));
    [Fact]
    public void Targets_no_bar_below_zero() => Assert.True(RechargeStep.Target(-30, 4) <= 0);
    [Fact]
    public void Credit_grows_with_the_rate_and_is_spent_and_reset()
    {
        // Credit in percent is seconds × 100 ÷ the seconds for full: 0.75 s of 300 s is 0.25%.
        var credit = new RechargeCredit(); credit.Advance(.5f, 300); credit.Advance(.25f, 300);
        Assert.Equal(.25, credit.Percent, 9);
        credit.Spend(.2); Assert.Equal(.05, credit.Percent, 9);
        credit.Reset(); Assert.Equal(0, credit.Percent);
    }
    [Theory]
    [InlineData("76561198000000001", true)] [InlineData("7656119800000000", false)] [InlineData("7656119800000000a", false)] [InlineData("7656119800000000٣", false)]
    public void Valid_ids_are_seventeen_decimal_digits(string id, bool valid) => Assert.Equal(valid, RechargeSelection.ValidId(id));
    [Fact]
    public void Reads_ids_beside_names_ignores_the_rest_and_writes_them_back()
    {
        // Only exact 17-digit runs are kept, and Write's order is not the input's: Bob came first
        // but is written second.
        var ids = RechargeSelection.Read("Bob 76561198000000002, junk,,76561198000000001:Host, 123, 765611980000000123");
        Assert.Equal(Host.HostId + "," + Host.BobId, RechargeSelection.Write(ids));
        Assert.Equal(ids, RechargeSelection.Read(RechargeSelection.Write(ids)));
    }
    [Theory]
    [InlineData(true, true, "", true)] [InlineData(true, false, Host.HostId, false)] [InlineData(false, true, Host.BobId, true)]
    [InlineData(false, true, "76561198000000003", false)] [InlineData(false, true, "bob", false)]
    public void Allows_own_items_by_the_switch_and_others_by_choice(bool local, bool ownEnabled, string id, bool allowed)
        => Assert.Equal(allowed, RechargeSelection.Allowed(local, ownEnabled, id, new() { Host.BobId, "bob" }));
    [Fact]
    public void Scope_key_replaces_what_a_key_cannot_hold_and_refuses_no_save()
    {
        // A blank save name throws, with its message in the current language.
        Assert.Equal("a_b_c_d_e_f_g_h_i", RechargeSelection.ScopeKey("a=b\nc\td\\e\"f'g[h]i"));
        CoreApi.Language = "de";
        Assert.Equal("Spielstand fehlt.", Assert.Throws<ArgumentException>(() => RechargeSelection.ScopeKey(" ")).Message);
    }
    [Fact]
    public void Translates_to_English_with_German_as_fallback_and_help_in_both()
    {
        CoreApi.Language = "en";
        Assert.Equal("full", Localizer.Translate("voll")); Assert.Equal("Unbekannt", Localizer.Translate("Unbekannt"));
        Assert.Equal("DE: voll\nEN: full", Localizer.Help("voll"));
        CoreApi.Language = "de"; Assert.Equal("voll", Localizer.Translate("voll"));
    }
    [Fact]
    public void Capture_follows_a_later_switch_and_restores_the_language_after_a_throw()
    {
        // ToString translates anew in the language current at that moment.
        CoreApi.Language = "en"; var text = Localizer.Capture(() => Localizer.Translate("voll"));
        Assert.Equal("full", text.ToString()); CoreApi.Language = "de"; Assert.Equal("voll", text.ToString());
        CoreApi.Language = "en"; Assert.Throws<InvalidOperationException>(() => Localizer.Capture(() => throw new InvalidOperationException()));
        Assert.Equal("en", Localizer.Language);
    }
}
