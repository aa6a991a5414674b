/*
 * Adapters that TypeMapping stores as property mappings and JsonMapper consumes. Each wraps a
 * typed setter in an object-typed delegate so the mapper can call it without knowing T. Some also
 * give the target type mapping (Typed), create a list (Instantiatable) or append to one (Addable).
 */
using System;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Json
{
	/// <summary>
	/// Value-type scalar property. JsonMapper casts it to Settable&lt;long&gt;,
	/// Settable&lt;double&gt; or Settable&lt;bool&gt;.
	/// </summary>
	class SetValue<T, V> : Settable<V> where T : class where V : struct
	{
		Setter<object, V> set;
		
		public SetValue () {}
		
		public SetValue<T, V> Set (Setter<T, V> set)
		{
			// The target is cast to T, so a target of another type throws InvalidCastException.
			this.set = delegate (object t, V v) { set ((T) t, v); };
			return this;
		}
		
		public bool Nullable
		{
			get
			{
				return false;
			}
		}
		
		public void Set (object target, V value)
		{
			set ((T) target, value);
		}
	}

	/// <summary>
	/// Object property. Type() gives the mapping that BeginObject switches to for creating the
	/// nested instance.
	/// </summary>
	class SetReference<T, V> : Typed, Settable<object> where T : class where V : class
	{
		object type;
		
		Setter<object, object> set;
		
		public SetReference () {}
		
		public SetReference<T, V> Type (TypeMapping<V> mapping)
		{
			type = mapping;
			return this;
		}
				
		public SetReference<T, V> Set (Setter<T, V> set)
		{
			this.set = delegate (object t, object v) { set ((T) t, (V) v); };
			return this;
		}

		public SetReference<T, V> Set (Setter<T, List<V>> set)
		{
			this.set = delegate (object t, object v) { set ((T) t, (List<V>) v); };
			return this;
		}
		
		public object Type ()
		{
			return type;
		}
		
		public bool Nullable
		{
			get
			{
				return true;
			}
		}
		
		public void Set (object target, object value)
		{
			set (target, value);
		}
	}
	
	/// <summary>
	/// List of value types. New creates the empty list that JsonMapper's
	/// Long/Double/BoolArrayElement fill, and Set assigns the finished list to its owner. It is not
	/// Typed, so BeginArray sets mapping to null.
	/// </summary>
	class AddValue<T, V> : Instantiatable, Settable<object> where T : class where V : struct
	{
		NewValue<List<V>> newlist;
		
		Setter<object, object> set;
		
		public AddValue () {}
		
		public AddValue<T, V> NewList (NewValue<List<V>> val)
		{
			newlist = val;
			return this;
		}
		
		/*
		 * Instantiatable
		 */
		public object New ()
		{
			return newlist ();
		}
		
		public AddValue<T, V> Set (Setter<T, List<V>> value)
		{
			set = delegate (object t, object v) { value ((T) t, (List<V>) v); };
			return this;
		}
		
		public bool Nullable
		{
			get
			{
				return false;
			}
		}
		
		public void Set (object target, object value)
		{
			set (target, value);
		}
	}
	
	/// <summary>
	/// List of strings or objects. Type() gives the element mapping, Add casts each element to V,
	/// and Set assigns the list to its owner.
	/// </summary>
	class AddReference<T, V> : Instantiatable, Typed, Addable, Settable<object> where T : class where V : class
	{
		NewValue<List<V>> newlist;
		
		object type;
		
		Setter<object, object> set;
		
		public AddReference () {}
		
		public AddReference<T, V> NewList (NewValue<List<V>> value)
		{
			newlist = value;
			return this;
		}
		
		public AddReference<T, V> Type (TypeMapping<V> value)
		{
			type = value;
			return this;
		}
		
		public bool Nullable
		{
			get
			{
				return true;
			}
		}
		
		public AddReference<T, V> Set (Setter<T, List<V>> value)
		{
			set = delegate (object t, object v) { value ((T) t, (List<V>) v); };
			return this;
		}
		
		/*
		 * Instantiatable
		 */
		public object New ()
		{
			return newlist ();
		}
		
		/*
		 * Typed
		 */
		public object Type ()
		{
			return type;
		}
		
		/*
		 * Addable
		 */
		public void Add (object list, object value)
		{
			((List<V>) list).Add ((V) value);
		}
		
		/*
		 * Settable
		 */
		public void Set (object target, object value)
		{
			set (target, value);
		}
	}
}
