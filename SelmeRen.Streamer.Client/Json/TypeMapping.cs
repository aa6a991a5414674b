/*
 * Fluent builder describing how to create a T and which property mapping handles each JSON member
 * name. JsonMapper calls New for instances and Property for each member. Registering a name again
 * replaces the earlier entry, and an unknown name yields null, which makes the mapper skip that
 * member.
 */
using System;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Json
{	
	class TypeMapping<T> : Instantiatable, WithProperties where T : class
	{
		readonly Dictionary<string, object> properties;
		
		NewValue<T> newvalue;
		
		static NewValue<List<long>> ja;
		static NewValue<List<double>> jb;
		static NewValue<List<bool>> jc;
		static NewValue<List<string>> jd;
		
		public TypeMapping ()
		{
			properties = new Dictionary<string, object> ();
		}
		
		/// <summary>
		/// Must be set before mapping, because New() invokes this delegate.
		/// </summary>
		public TypeMapping<T> New (NewValue<T> newval)
		{
			newvalue = newval;
			return this;
		}
		
		/*
		 * Primitive properties
		 */
		
		public TypeMapping<T> Long (string name, Setter<T, long> set)
		{
			properties[name] = new SetValue<T, long> ().Set (set);
			return this;
		}		
		
		public TypeMapping<T> Double (string name, Setter<T, double> set)
		{
			properties[name] = new SetValue<T, double> ().Set (set);
			return this;
		}
		
		public TypeMapping<T> Bool (string name, Setter<T, bool> set)
		{
			properties[name] = new SetValue<T, bool> ().Set (set);
			return this;
		}
		
		public TypeMapping<T> String (string name, Setter<T, string> set)
		{
			// Strings are stored as a bare Setter<object, object> delegate, matching the cast in
			// JsonMapper.StringValue, not as a Settable.
			properties[name] = (Setter<object, object>) delegate (object t, object v) { set ((T) t, (string) v); };
			return this;
		}
		
		/*
		 * Object reference property
		 */
		
		public TypeMapping<T> Property<V> (string name, TypeMapping<V> mapping, Setter<T, V> set) where V : class
		{
			properties[name] = new SetReference<T, V> ().Type (mapping).Set (set);
			return this;
		}
		
		/*
		 * List properties
		 */

		public TypeMapping<T> List (string name, Setter<T, List<long>> set)
		{
			properties[name] = new AddValue<T, long> ().NewList (() => new List<long> ()).Set (set);
			return this;
		}
		
		public TypeMapping<T> List (string name, Setter<T, List<double>> set)
		{
			properties[name] = new AddValue<T, double> ().NewList (() => new List<double> ()).Set (set);
			return this;
		}
		
		public TypeMapping<T> List (string name, Setter<T, List<bool>> set)
		{
			properties[name] = new AddValue<T, bool> ().NewList (() => new List<bool> ()).Set (set);
			return this;
		}
		
		public TypeMapping<T> List (string name, Setter<T, List<string>> set)
		{
			// String lists have no element type mapping, because their items arrive as VALUE
			// elements handled by StringArrayElement.
			properties[name] = new AddReference<T, string> ().NewList (() => new List<string> ()).Type ((TypeMapping<string>) null).Set (set);
			return this;
		}
		
		/* 
		 * List Object properties
		 */
		
		public TypeMapping<T> List<V> (string name, NewValue<List<V>> newlist, TypeMapping<V> mapping, Setter<T, List<V>> set) where V : class
		{
			// The caller supplies the list factory. The mapping is used for each element object.
			properties[name] = new AddReference<T, V> ().NewList (newlist).Type (mapping).Set (set);
			return this;
		}
		
		/*
		 * Instantiatable
		 */
		public object New ()
		{
			return newvalue ();
		}

		/*
		 * WithProperties
		 */
		public object Property (string name)
		{
			object v;
			properties.TryGetValue (name, out v);
			return v;
		}
	}
}
