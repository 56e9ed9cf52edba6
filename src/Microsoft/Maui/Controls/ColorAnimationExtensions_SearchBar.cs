using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using CommunityToolkit.Maui.Core.Extensions;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
	/// <summary>
	/// Generated extension methods for color animations.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	[global::System.CodeDom.Compiler.GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
	static class ColorAnimationExtensions_SearchBar
	{
		/// <summary>
		/// Animates the text color from its current color to the specified color.
		/// </summary>
		/// <param name="element">The target element.</param>
		/// <param name="color">The destination color.</param>
		/// <param name="rate">The time, in milliseconds, between the frames of the animation.</param>
		/// <param name="length">The length of the animation in milliseconds.</param>
		/// <param name="easing">An optional parameter to specify the easing function of the animation.</param>
		/// <param name="token">An optional <see cref="CancellationToken"/> to cancel the animation.</param>
		/// <returns>A <see cref="Task{TResult}"/> that returns <see langword="true"/> when the animation is completed, <see langword="false"/> when it could not be started.</returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="element"/> or <paramref name="color"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentException">Thrown when <paramref name="element"/> does not implement <see cref="ITextStyle"/>.</exception>
		public static Task<bool> TextColorTo(this SearchBar element, Color color, uint rate = 16, uint length = 250, Easing easing = null, CancellationToken token = default)
		{
			ArgumentNullException.ThrowIfNull(element);
			ArgumentNullException.ThrowIfNull(color);
			if (element is not ITextStyle)
			{
				throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
			}
			// Assign color manually if current color is null
			if (element.TextColor is null)
			{
				// Without a starting colour the per-channel animations below would read channels
				// from null, so the animation starts from transparent.
				element.TextColor = Colors.Transparent;
			}
			var animationCompletionSource = new TaskCompletionSource<bool>();
			try
			{
				var animation = new Animation();
				// All four channel animations share the 0 to 1 span, so they run in parallel over
				// the same length rather than one after another.
				animation.Add(0, 1, TextColorTo_GetAnimationRed(element, color.Red));
				animation.Add(0, 1, TextColorTo_GetAnimationGreen(element, color.Green));
				animation.Add(0, 1, TextColorTo_GetAnimationBlue(element, color.Blue));
				animation.Add(0, 1, TextColorTo_GetAnimationAlpha(element, color.Alpha));
				// The animation is named after the method, so a new call on the same element
				// replaces a running one with that name.
				animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
			}
			catch (ArgumentException ae)
			{
				Trace.WriteLine($"{ae.GetType().Name} thrown in {typeof(ColorAnimationExtensions_SearchBar).FullName}: {ae.Message}");
				// Failure to build or start the animation is reported as a false result instead of
				// an exception.
				animationCompletionSource.SetResult(false);
			}
			// Cancelling the token only stops the wait on the returned task; the animation itself
			// keeps running.
			return animationCompletionSource.Task.WaitAsync(token);
		}

		internal static Animation TextColorTo_GetAnimationRed(SearchBar element, float targetRed)
			=> new((v) => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

		internal static Animation TextColorTo_GetAnimationGreen(SearchBar element, float targetGreen)
			=> new((v) => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

		internal static Animation TextColorTo_GetAnimationBlue(SearchBar element, float targetBlue)
			=> new((v) => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

		internal static Animation TextColorTo_GetAnimationAlpha(SearchBar element, float targetAlpha)
			=> new((v) => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
	}
}
