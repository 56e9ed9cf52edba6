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
	static class ColorAnimationExtensions_TimePicker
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
		public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16, uint length = 250, Easing easing = null, CancellationToken token = default)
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
				// The four channel animations all cover 0 to 1 and run in parallel for the full
				// length.
				animation.Add(0, 1, TextColorTo_GetAnimationRed(element, color.Red));
				animation.Add(0, 1, TextColorTo_GetAnimationGreen(element, color.Green));
				animation.Add(0, 1, TextColorTo_GetAnimationBlue(element, color.Blue));
				animation.Add(0, 1, TextColorTo_GetAnimationAlpha(element, color.Alpha));
				// Naming the animation after the method means a second call on the same picker
				// supersedes the first.
				animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
			}
			catch (ArgumentException ae)
			{
				Trace.WriteLine($"{ae.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {ae.Message}");
				// A failure to set up the animation is reported through a false result, not an
				// exception.
				animationCompletionSource.SetResult(false);
			}
			// The token ends only the wait; the animation itself is not aborted.
			return animationCompletionSource.Task.WaitAsync(token);
		}

		internal static Animation TextColorTo_GetAnimationRed(TimePicker element, float targetRed)
			=> new((v) => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

		internal static Animation TextColorTo_GetAnimationGreen(TimePicker element, float targetGreen)
			=> new((v) => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

		internal static Animation TextColorTo_GetAnimationBlue(TimePicker element, float targetBlue)
			=> new((v) => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

		internal static Animation TextColorTo_GetAnimationAlpha(TimePicker element, float targetAlpha)
			=> new((v) => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
	}
}
