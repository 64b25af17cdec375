/*
 * Lets callers write list.RetListsValues(i) or animator.SetAnimBool(name, v) instead of passing
 * the object to GeneralCalls; each method forwards its arguments unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace My_General
{
	// Extension forms of the GeneralCalls helpers (a MonoBehaviour can't hold extensions).
	public static class GeneralExtensions
	{
		/// <summary>
		/// The overload is chosen by the list's element type, and each supplies its own type's
		/// default (0, 0f, empty string, false) when the caller omits one.
		/// </summary>
		public static int RetListsValues (this List<int> list, int place, int defaultValue = 0)
		{
			return GeneralCalls.RetListsValues (list, place, defaultValue);
		}

		public static float RetListsValues (this List<float> list, int place, float defaultValue = 0)
		{
			return GeneralCalls.RetListsValues (list, place, defaultValue);
		}

		public static string RetListsValues (this List<string> list, int place, string defaultValue = "")
		{
			return GeneralCalls.RetListsValues (list, place, defaultValue);
		}

		public static bool RetListsValues (this List<bool> list, int place, bool defaultValue = false)
		{
			return GeneralCalls.RetListsValues (list, place, defaultValue);
		}

		public static void SetAnimBool (this Animator animator, string variable, bool newValue)
		{
			GeneralCalls.SetAnimBool (animator, variable, newValue);
		}
	}
}
