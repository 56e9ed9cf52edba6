/*
 * Animates the text colour of a SearchBar and a TimePicker with TextColorTo through Phone.Main.
 * Each animation must report true and end on its target colour.
 */
using Android;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Xunit;

namespace SAM_Mini.Tests;

public class ColorAnimationTests
{
    [Fact]
    public async Task TextColorToAnimatesSearchBarAndTimePickerToTheColour()
    {
        TestPhone.NewApp();
        Phone.Launch(typeof(MauiProgram).Assembly);
        var searchBar = new SearchBar { TextColor = Colors.Black };
        var timePicker = new TimePicker();

        Assert.True(await Phone.Main.Run(() => searchBar.TextColorTo(Colors.Red, length: 50)));
        Assert.True(await Phone.Main.Run(() => timePicker.TextColorTo(Colors.Blue, length: 50)));
        Assert.Equal(Colors.Red, searchBar.TextColor);
        Assert.Equal(Colors.Blue, timePicker.TextColor);
    }
}
