namespace PropertyChanged
{
using System;
/// <summary>
/// Marks a property, field or class so that it will not be notified.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = false)]
sealed class DoNotNotifyAttribute : Attribute
{
}}
