using System.CodeDom.Compiler;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Generated
{
	/// <summary>
	/// Provides methods for intercepting binding operations.
	/// </summary>
	[GeneratedCode("Microsoft.Maui.Controls.BindingSourceGen, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "1.0.0.0")]
	static class GeneratedBindingInterceptors
	{
		/// <summary>
		/// Determines whether a setter should be used for a binding.
		/// </summary>
		/// <param name="mode">The binding mode.</param>
		/// <param name="bindableProperty">The bindable property.</param>
		/// <returns>True if a setter should be used; otherwise, false.</returns>
		static bool ShouldUseSetter(BindingMode mode, BindableProperty bindableProperty)
		{
			return mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource || 
				(mode == BindingMode.Default && (bindableProperty.DefaultBindingMode == BindingMode.TwoWay || bindableProperty.DefaultBindingMode == BindingMode.OneWayToSource));
		}

		/// <summary>
		/// Determines whether a setter should be used for a binding.
		/// </summary>
		/// <param name="mode">The binding mode.</param>
		/// <returns>True if a setter should be used; otherwise, false.</returns>
		static bool ShouldUseSetter(BindingMode mode)
		{
			return mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource || mode == BindingMode.Default;
		}
	}
}
