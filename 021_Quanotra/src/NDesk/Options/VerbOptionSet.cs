/*
 * Extends OptionSet so that each option added through these overloads carries a predicate over the
 * OptionContext, checked once the option's values are parsed. When the predicate returns true the
 * action runs. When it returns false, the nested option throws a private exception, which the
 * Parse override catches and turns into false. The overloads differ only in how values reach the
 * action: one raw string, a raw key and value pair, or values converted to T or TKey and TValue.
 */
using System;
using NDesk.Options;
using Mono.Options;

namespace NDesk.Options
{
	public class VerbOptionSet : OptionSet
	{
		/// <summary>
		/// A false result makes the base OptionSet treat the argument as one it did not handle. A
		/// rejected predicate therefore does not abort the whole parse.
		/// </summary>
		protected override bool Parse (string argument, OptionContext c)
		{
			try
			{
				return base.Parse (argument, c);
			}
			catch (VerbOptionException)
			{
				return false;
			}
		}


		public new OptionSet Add (String prototype, Func<OptionContext, bool> predicate, Action<string> action)
		{
			return Add (prototype, null, predicate, action);
		}


		/// <summary>
		/// A null predicate is not checked here; the VerbOption constructor rejects it.
		/// </summary>
		public new OptionSet Add (String prototype, String description, Func<OptionContext, bool> predicate, Action<string> action)
		{
			if (action == null)
				throw new ArgumentNullException ("action");
			// A count of 1 makes the option take exactly one value, and the wrapper hands that
			// value to the action as the raw string.
			Option p = new VerbOption (prototype, description, 1, predicate, delegate (OptionValueCollection v) { action (v [0]); });
			base.Add (p);
			return this;
		}


		public new OptionSet Add (string prototype, Func<OptionContext, bool> predicate, OptionAction<string, string> action)
		{
			return Add (prototype, null, predicate, action);
		}


		public new OptionSet Add (string prototype, string description, Func<OptionContext, bool> predicate, OptionAction<string, string> action)
		{
			if (predicate == null)
				throw new ArgumentNullException ("predicate");
			if (action == null)
				throw new ArgumentNullException ("action");
			// A count of 2 collects a key and a value, passed unconverted in that order.
			Option p = new VerbOption (prototype, description, 2, predicate, delegate (OptionValueCollection v) { action (v [0], v [1]); });
			base.Add (p);
			return this;
		}


		public new OptionSet Add<T> (string prototype, Func<OptionContext, bool> predicate, Action<T> action)
		{
			return Add (prototype, null, predicate, action);
		}


		public new OptionSet Add<T> (string prototype, string description, Func<OptionContext, bool> predicate, Action<T> action)
		{
			// Goes through the base Add(Option), since VerbOption<T> already sets the count to 1
			// and does the conversion itself.
			return Add (new VerbOption<T> (prototype, description, predicate, action));
		}


		public new OptionSet Add<TKey, TValue> (string prototype, Func<OptionContext, bool> predicate, OptionAction<TKey, TValue> action)
		{
			return Add (prototype, null, predicate, action);
		}


		public new OptionSet Add<TKey, TValue> (string prototype, string description, Func<OptionContext, bool> predicate, OptionAction<TKey, TValue> action)
		{
			return Add (new VerbOption<TKey, TValue> (prototype, description, predicate, action));
		}


		/// <summary>
		/// Used only as an internal signal between the nested options' OnParseComplete and Parse
		/// above.
		/// </summary>
		[Serializable]
		sealed class VerbOptionException : Exception
		{
			public VerbOptionException ()
			{
			}
		}
		sealed class VerbOption : Option
		{
			readonly Func<OptionContext, bool> predicate;
			readonly Action<OptionValueCollection> action;

			public VerbOption(string prototype, string description, int count, Func<OptionContext, bool> predicate, Action<OptionValueCollection> action)
				: base(prototype, description, count)
			{
				if (predicate == null)
					throw new ArgumentNullException("predicate");
				if (action == null)
					throw new ArgumentNullException("action");
				this.predicate = predicate;
				this.action = action;
			}


			/// <summary>
			/// Runs after the base class has gathered the option's values into c.OptionValues, so
			/// the predicate can inspect the full context before anything happens.
			/// </summary>
			protected override void OnParseComplete(OptionContext c)
			{
				if (predicate(c))
				{
					action(c.OptionValues);
				}
				else
				{
					throw new VerbOptionException();
				}
			}
		}


		sealed class VerbOption<T> : Option
		{
			readonly Func<OptionContext, bool> predicate;
			readonly Action<T> action;


			public VerbOption(string prototype, string description, Func<OptionContext, bool> predicate, Action<T> action)
				: base(prototype, description, 1)
			{
				if (predicate == null)
					throw new ArgumentNullException("predicate");
				if (action == null)
					throw new ArgumentNullException("action");
				this.predicate = predicate;
				this.action = action;
			}


			protected override void OnParseComplete(OptionContext c)
			{
				if (predicate(c))
				{
					// The single raw value is converted to T with the base Option's Parse<T>
					// before the action sees it.
					action(Parse<T>(c.OptionValues[0], c));
				}
				else
				{
					throw new VerbOptionException();
				}
			}
		}


		sealed class VerbOption<TKey, TValue> : Option
		{
			readonly Func<OptionContext, bool> predicate;
			readonly OptionAction<TKey, TValue> action;


			public VerbOption(string prototype, string description, Func<OptionContext, bool> predicate, OptionAction<TKey, TValue> action)
				: base(prototype, description, 2)
			{
				if (predicate == null)
					throw new ArgumentNullException("predicate");
				if (action == null)
					throw new ArgumentNullException("action");
				this.predicate = predicate;
				this.action = action;
			}


			protected override void OnParseComplete(OptionContext c)
			{
				if (predicate(c))
				{
					// The key is converted first, then the value, each from its own slot in
					// c.OptionValues.
					action
					(
						Parse<TKey>(c.OptionValues[0], c),
						Parse<TValue>(c.OptionValues[1], c)
					);
				}
				else
				{
					throw new VerbOptionException();
				}
			}
		}
	}
}
