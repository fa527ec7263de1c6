using System;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Convert_V2.Tests
{
	/// <summary>Reaches the forms' private members, as their own handlers do.</summary>
	static class Forms
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public static T Get<T>(object form, string name) =>
			(T)form.GetType().GetField(name, All).GetValue(form);

		public static void Set(object form, string name, object value) =>
			form.GetType().GetField(name, All).SetValue(form, value);

		public static object Call(object form, string name, params object[] args) =>
			form.GetType().GetMethod(name, All).Invoke(form, args);

		/// <summary>Raises a handler that takes (sender, EventArgs).</summary>
		public static void Click(object form, string handler) => Call(form, handler, form, EventArgs.Empty);
	}
}
