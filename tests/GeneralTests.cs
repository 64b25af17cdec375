/*
 * Checks small shared helpers. MessageValues converts to and from parallel lists of type names and
 * value strings, and EnumExtensions.HasFlag is tested on combined masks.
 * GeneralCalls.ChangeButtonInteractable is tested under a CanvasGroup, and ToggleSender and
 * MainCallManager must hand a CallValues to every OnCallMethod subscriber. The event-based tests
 * add handlers to the static OnCallMethod and remove them in finally so they do not stay
 * subscribed after the test.
 */
using System.Collections.Generic;
using My_General;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GeneralTests
{
    [Fact]
    public void MessageValuesCarryEachTypeThroughTheRpcStringForm()
    {
        // The char argument gets no entry, which is why seven types come back for eight arguments.
        var v = MessageValues.RetMessageValues("a", 3, true, 1.5f, 2.25, new Vector3(1, 2.5f, 0), new Rect(0, 1, 100, 50), 'c');
        MessageValues.ValuesToLists(v, out var types, out var values);
        Assert.Equal(new[] { "string", "integer", "boolean", "float", "double", "vector3", "rect" }, types);
        // A Vector3 is written as its three components joined by "|".
        Assert.Equal("1|2.5|0", values[5]);
        var back = MessageValues.ListsToValue(types, values);
        Assert.Equal(new List<string> { "a" }, back.Strings);
        Assert.Equal(new List<int> { 3 }, back.Integers);
        Assert.Equal(new List<bool> { true }, back.Booleans);
        Assert.Equal(new List<float> { 1.5f }, back.Floats);
        Assert.Equal(new List<double> { 2.25 }, back.Doubles);
        Assert.Equal(new Vector3(1, 2.5f, 0), back.Vector3s[0]);
        Assert.Equal(new Rect(0, 1, 100, 50), back.Rects[0]);
        // Parsing is lenient: "TRUE!" still reads as true, a vector3 with only two parts falls
        // back to Vector3.zero, and an unknown type name does not throw.
        var odd = MessageValues.ListsToValue(new[] { "boolean", "vector3", "nothing" }, new[] { "TRUE!", "1|2", "x" });
        Assert.True(odd.Booleans[0]);
        Assert.Equal(Vector3.zero, odd.Vector3s[0]);
        // A Vector2 is not turned into a Vector3, while the long and short values are stored as
        // ints in argument order.
        var other = MessageValues.RetMessageValues(new Vector2(1, 2), 5L, (short)6);
        Assert.Empty(other.Vector3s);
        Assert.Equal(new List<int> { 5, 6 }, other.Integers);
    }

    [Fact]
    public void HasFlagChecksEveryBitOfACombinedMask()
    {
        var both = EpicSim3.Battle.ProjectileDetails.Sticky | EpicSim3.Battle.ProjectileDetails.Aoe;
        // A value has a combined mask only when it holds every bit, so Aoe alone fails against
        // Sticky|Aoe, and a mask of a different enum type throws ArgumentException.
        Assert.True(EnumExtensions.HasFlag(both, both));
        Assert.False(EnumExtensions.HasFlag(EpicSim3.Battle.ProjectileDetails.Aoe, both));
        Assert.Throws<System.ArgumentException>(() => EnumExtensions.HasFlag(both, KeyCode.A));
    }

    [Fact]
    public void AButtonSwitchedOffUnderAClosedGroupStaysOffWhenItOpens()
    {
        var group = new GameObject("g").AddComponent<CanvasGroup>();
        var b = new GameObject("b").AddComponent<Button>();
        b.transform.SetParent(group.transform);
        // Order matters here: the group is closed before the button is switched off, and reopening
        // the group must not bring the button back.
        group.interactable = false;
        GeneralCalls.ChangeButtonInteractable(b.gameObject, false);
        group.interactable = true;
        Assert.False(b.IsInteractable());
    }

    [Fact]
    public void ToggleSenderSendsItsDefaultsInOrderOnEveryToggle()
    {
        var got = new List<string>();
        MainCallManager.CallMethod a = c => got.Add(string.Join(",", c.values.Strings));
        MainCallManager.OnCallMethod += a;
        try
        {
            new GameObject("m").AddComponent<MainCallManager>();
            var s = new GameObject("t", typeof(Toggle)).AddComponent<ToggleSender>();
            // The DefaultValues strings come first, followed by each TextsToSend text, giving
            // "a,b,a".
            s.DefaultValues = new CallValues { ID = "T" }; s.DefaultValues.values.Strings.AddRange(new[] { "a", "b" });
            s.TextsToSend.Add(new GameObject("x").AddComponent<Text>()); s.TextsToSend[0].text = "a";
            s.OnToggled(true); s.OnToggled(false);
        }
        finally { MainCallManager.OnCallMethod -= a; }
        // Both the on and the off toggle send, and the second send carries the same three strings,
        // so the text is not appended again.
        Assert.Equal(new[] { "a,b,a", "a,b,a" }, got);
    }

    [Fact]
    public void MainCallManagerMessageReachesEverySubscriber()
    {
        var got = new List<string>();
        // The two subscribers read different parts of the same call, showing that each receives
        // the whole CallValues.
        MainCallManager.CallMethod a = c => got.Add("a:" + c.ID), b = c => got.Add("b:" + c.values.Integers[0]);
        MainCallManager.OnCallMethod += a; MainCallManager.OnCallMethod += b;
        try
        {
            new GameObject("m").AddComponent<MainCallManager>();
            var call = new CallValues { ID = "X" }; call.values.Integers.Add(7);
            MainCallManager.Instance.CallTheMethod(call);
        }
        finally { MainCallManager.OnCallMethod -= a; MainCallManager.OnCallMethod -= b; }
        // Subscribers run in the order they were added.
        Assert.Equal(new[] { "a:X", "b:7" }, got);
    }
}
