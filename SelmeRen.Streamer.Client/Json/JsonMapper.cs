/*
 * Turns a JSON pull parser's event stream into an object graph, driven by mapping objects.
 * Instantiatable mappings create instances, WithProperties mappings resolve member names, Setter
 * and Settable mappings assign values, and Typed and Addable mappings build lists. The current
 * mapping and value are kept in fields. mappingstack holds the mappings to return to once a member
 * is assigned, and valuestack holds the enclosing objects that are still being filled. Members
 * with no mapping are counted in a Skipping depth counter so that their contents are dropped. A
 * string member named by TypeIdProperty swaps in a mapping registered with Add.
 */
using System;
using System.Collections.Generic;

using SelmeRen.Streamer.Json.Parser;
using ValueType = SelmeRen.Streamer.Json.JSON.ValueType;

namespace SelmeRen.Streamer.Json
{
	class JsonMapper
	{
		/// <summary>
		/// Reinitialised with the new input at the start of every Map call.
		/// </summary>
		readonly JsonPullParser parser;
		/// <summary>
		/// Type id string to mapping, consulted by StringValue when the type id member is read.
		/// </summary>
		readonly Dictionary<string, object> mappings;
		
		/// <summary>
		/// Holder for the list built when the document's top level is an array. Its Value is
		/// cleared when Map ends.
		/// </summary>
		readonly LazyList rootlist = new LazyList();
		
		/// <summary>
		/// Non-zero while inside an unmapped member. Each container nested in it adds one, and its
		/// end removes one.
		/// </summary>
		readonly Skipping skip = new Skipping();
		
		/// <summary>
		/// Member name whose string value selects a mapping from mappings. Member ignores it, and
		/// StringValue handles it.
		/// </summary>
		string typeidproperty;
		
		/// <summary>
		/// Enclosing mappings. Member and BeginObject/BeginArray push, and value handlers pop back
		/// after assigning.
		/// </summary>
		readonly Stack<object> mappingstack = new Stack<object>();
		/// <summary>
		/// Objects or LazyLists that are still being populated, restored when a nested container
		/// ends.
		/// </summary>
		readonly Stack<object> valuestack = new Stack<object>();
		
		object rootmapping;
		
		/// <summary>
		/// Start as RootObject/RootArray and are swapped for BeginObject/BeginArray after the first
		/// container, so only the outermost one uses rootmapping.
		/// </summary>
		Action beginobject;
		Action beginarray;
		
		/// <summary>
		/// Mapping for the next element: a type mapping, a property mapping, or null when nothing
		/// is mapped.
		/// </summary>
		object mapping;
		/// <summary>
		/// Instance or LazyList being filled. When Map ends it holds the result.
		/// </summary>
		object value;
		
		public JsonMapper ()
		{
			parser = new JsonPullParser ();
			mappings = new Dictionary<string, object> ();
		}
		
		public JsonMapper TypeIdProperty (string name)
		{
			typeidproperty = name;
			return this;
		}
		
		/// <summary>
		/// The root mapping must be Instantiatable. For a top-level array it must also be Typed,
		/// because RootArray casts it to both.
		/// </summary>
		public JsonMapper Root (object mapping)
		{
			if (mapping == null)
			{
				throw new ArgumentNullException ("Root type mapping cannot be null");
			}
			rootmapping = mapping;
			return this;
		}
		
		/// <summary>
		/// Registering the same id again replaces the earlier mapping.
		/// </summary>
		public JsonMapper Add (string typeid, object mapping)
		{
			if (typeid == null)
			{
				throw new ArgumentNullException ("Type id cannot be null");
			}
			if (mapping == null)
			{
				throw new ArgumentNullException ("Type mapping cannot be null");
			}
			mappings[typeid] = mapping;
			return this;
		}
		
		/// <summary>
		/// Nesting depth counter for skipped members.
		/// </summary>
		class Skipping
		{
			ushort count;
			
			public Skipping () {}

			public void Skip ()
			{
				count++;
			}
			
			public void Unskip ()
			{
				count--;
			}
			
			/// <summary>
			/// Count 1 means only the unmapped member itself is open, with no nested container
			/// inside it.
			/// </summary>
			public bool IsLast { get { return count == 1; } private set { } }
			public bool DoSkip { get { return count > 0; } private set { } }
		}
		
		/// <summary>
		/// Returns the root instance, or the root list for a top-level array. Trace for {"a":1}
		/// with a Root: RootObject creates T, Member("a") pushes T's mapping and takes a's setter,
		/// LongValue sets 1 and pops back, END_OBJECT leaves value as T because valuestack is
		/// empty.
		/// </summary>
		public object Map (char[] input, int offset)
		{
			// Reset so that every call starts with root handling.
			beginobject = RootObject;
			beginarray = RootArray;
			
			parser.Init (input, offset);
			
			JsonElement json = new JsonElement ();
			while (parser.Next (json))
			{
				switch (json.Type)
				{
					case JsonElement.JsonElementType.BEGIN_OBJECT:
						beginobject ();
						break;
					case JsonElement.JsonElementType.END_OBJECT:
						// Unskip first. If still skipping, this closes a container inside the
						// skipped member.
						if (skip.DoSkip)
						{
							skip.Unskip ();
							if (skip.DoSkip)
							{
								break;	// the end of an object within a skipped member
							}
							// Member pushed the enclosing mapping and never popped it because the
							// skipped member had no value handler, so it is restored here.
							mapping = mappingstack.Pop ();	// the object's last member was skipped
						}
						// o is the finished object. The enclosing object comes back from
						// valuestack, or at the root o stays as the result.
						object o = value;
						value = valuestack.Count > 0 ? valuestack.Pop () : o;
						if (json.ArrayIndex > -1)
						{
							// The object is an array element and is added to the list being built.
							ObjectArrayElement (json.ArrayIndex, o);
						}
						else if (json.Name == null && json.ArrayIndex < 0)
						{
							// means the object is at the start, or within a multidimensional array - skip
							if (skip.DoSkip)
							{
								skip.Unskip ();
							}
						}
						else
						{
							// The object is a member value, assigned through the property mapping.
							ObjectValue (json.Name.Value, o);
						}
						break;
					case JsonElement.JsonElementType.BEGIN_ARRAY:
						beginarray ();
						break;
					case JsonElement.JsonElementType.END_ARRAY:
						if (skip.DoSkip)
						{
							// Arrays inside a skipped member only reduce the depth.
							skip.Unskip ();	// the end of an array within a skipped member
							break;
						}
						// A nested empty array gives null here, because LazyList creates its list
						// only on the first element.
						o = ((LazyList) value).Value;
						value = valuestack.Count > 0 ? valuestack.Pop () : o;
						if (json.ArrayIndex > -1)
						{
							ObjectArrayElement (json.ArrayIndex, o);	// array within array
						}
						else if (json.Name == null && json.ArrayIndex < 0) // array is at the start, or within a multidimensional array - skip
						{
							// Top-level array: there is nothing to assign it to.
							break;
						}
						else
						{
							ObjectValue (json.Name.Value, o);
						}
						break;
					case JsonElement.JsonElementType.MEMBER:
						Member (json.Name.Value);
						break;
					case JsonElement.JsonElementType.VALUE:
						if (json.ArrayIndex > -1 && skip.DoSkip)
						{
							// Named values under a skipped member are dropped inside each value
							// handler instead.
							break;	// an element of a skipped array
						}
						// NULL and NAN numbers and null elements are dropped. Objects and arrays
						// are built in the BEGIN/END cases, not here.
						if (json.ArrayIndex > -1)
						{
							switch (json.ValueType)
							{
								case ValueType.STRING:
									StringArrayElement (json.ArrayIndex, ((StringValue) json.Value).Value);
									break;
								case ValueType.NUMBER:
									Number number = ((NumberValue) json.Value).Value;
									switch (number.Type)
									{
										case Number.TYPE.NULL:
											break;
										case Number.TYPE.NAN:
											break;
										case Number.TYPE.LONG:
											LongArrayElement (json.ArrayIndex, number.Long);
											break;
										case Number.TYPE.DOUBLE:
											DoubleArrayElement (json.ArrayIndex, number.Double);
											break;
									}
									break;
								case ValueType.OBJECT:
									break;
								case ValueType.ARRAY:
									break;
								case ValueType.BOOL:
									BoolArrayElement (json.ArrayIndex, (bool) json.Value);
									break;
								case ValueType.NULL:
									NullArrayElement (json.ArrayIndex);
									break;
							}
						}
						else
						{
							// Same dispatch for member values, with the member name taken from
							// json.Name.
							switch (json.ValueType)
							{
								case ValueType.STRING:
									StringValue (json.Name.Value, ((StringValue) json.Value).Value);
									break;
								case ValueType.NUMBER:
									Number number = ((NumberValue) json.Value).Value;
									switch (number.Type)
									{
										case Number.TYPE.NULL:
											break;
										case Number.TYPE.NAN:
											break;
										case Number.TYPE.LONG:
											LongValue (json.Name.Value, number.Long);
											break;
										case Number.TYPE.DOUBLE:
											DoubleValue (json.Name.Value, number.Double);
											break;
									}
									break;
								case ValueType.OBJECT:
									break;
								case ValueType.ARRAY:
									break;
								case ValueType.BOOL:
									BoolValue (json.Name.Value, (bool) json.Value);
									break;
								case ValueType.NULL:
									NullValue (json.Name.Value);
									break;
							}
						}
						break;
				}
			}
			
			// clear any state in case we want to use this instance again & prevent any possible memory leaks
			rootlist.Value = null;
			mappingstack.Clear ();
			mapping = null;
			valuestack.Clear ();
			// The root instance, or the contents of the root list.
			object result = value;
			value = null;
			return result;
		}
		
		/// <summary>
		/// Without a root mapping, mapping stays null until a type id member selects one in
		/// StringValue.
		/// </summary>
		void RootObject ()
		{
			if (rootmapping != null)
			{
				value = ((Instantiatable) rootmapping).New ();
				mapping = rootmapping;
			}
			beginobject = BeginObject;
			beginarray = BeginArray;
		}
		
		/// <summary>
		/// Inside a skipped member this only deepens the skip, and with no mapping the object is
		/// ignored. The current value is saved for END_OBJECT. A Typed property mapping is pushed
		/// and replaced by the type mapping whose New creates the instance.
		/// </summary>
		void BeginObject ()
		{
			if (skip.DoSkip)
			{
				skip.Skip ();
				return;
			}
			
			if (mapping == null)
			{
				return;
			}
			
			if (value != null)
			{
				valuestack.Push (value);
			}
			
			if (mapping is Typed)
			{
				mappingstack.Push (mapping);
				mapping = ((Typed) mapping).Type ();
			}
			if (mapping is Instantiatable)
			{
				value = ((Instantiatable) mapping).New ();
			}
		}
		
		/// <summary>
		/// The root mapping creates the list and gives the element mapping. It is pushed so that
		/// element handlers can Peek it.
		/// </summary>
		void RootArray ()
		{
			if (rootmapping != null)
			{
				rootlist.Value = ((Instantiatable) rootmapping).New ();
				value = rootlist;
				mappingstack.Push (rootmapping);
				mapping = ((Typed) rootmapping).Type ();
			}
			beginarray = BeginArray;
			beginobject = BeginObject;
		}
		
		/// <summary>
		/// The list mapping is pushed so element handlers can Peek it for New and Add. mapping
		/// becomes the element type mapping for objects inside the array.
		/// </summary>
		void BeginArray ()
		{
			if (skip.DoSkip)
			{
				skip.Skip ();
				return;
			}
			
			if (value != null)
			{
				valuestack.Push (value);
			}
			value = new LazyList ();
			mappingstack.Push (mapping);
			if (mapping is Typed)
			{
				mapping = ((Typed) mapping).Type ();
			}
			else
			{
				// no typed mapping for an array, but it has a non-trivial mapping for elements - eg List<List<string>>, or List<String[]>
				mapping = null;
			}
		}
		
		/// <summary>
		/// If IsLast holds, the previous member was unmapped with a scalar value, so the skip ends
		/// and the enclosing mapping is restored. A WithProperties mapping is pushed and replaced
		/// by the member's property mapping. Null starts skipping.
		/// </summary>
		public void Member (string name)
		{
			if (name.Equals (typeidproperty))
			{
				return;
			}
			else if (skip.IsLast)
			{
				skip.Unskip ();
				mapping = mappingstack.Pop ();
			}
			if (mapping is WithProperties)
			{
				mappingstack.Push (mapping);
				mapping = ((WithProperties) mapping).Property (name);
				if (mapping == null)
				{
					skip.Skip ();
				}
			}
		}
		
		/// <summary>
		/// A type id value looks up its mapping and throws JsonMappingException if none exists. It
		/// then saves the current mapping and value and creates a new instance. Other strings go
		/// through the Setter&lt;object, object&gt; delegate that TypeMapping.String stores, then
		/// pop back.
		/// </summary>
		void StringValue (string name, string value)
		{
			if (name.Equals (typeidproperty))
			{
				object m;
				mappings.TryGetValue (value, out m);
				if (m == null)
				{
					throw new JsonMappingException ("No type mapping found for ... \"{0}\":\"{1}\" ...", typeidproperty, value);
				}
				
				if (mapping != null)
				{
					mappingstack.Push (mapping);
				}
				mapping = m;
				
				if (this.value != null)
				{
					valuestack.Push (this.value);
				}
				this.value = ((Instantiatable) m).New ();
				return;
			}
			if (skip.DoSkip)
			{
				return;
			}
			
			((Setter<object, object>) mapping) (this.value, value);
			
			mapping = mappingstack.Pop ();
		}
		
		/// <summary>
		/// The property mapping must be a Settable&lt;long&gt; (SetValue). After setting, it pops
		/// back to the type mapping that Member pushed. DoubleValue and BoolValue work the same
		/// way.
		/// </summary>
		void LongValue (string name, long value)
		{
			if (skip.DoSkip)
			{
				return;
			}
				
			((Settable<long>) mapping).Set (this.value, value);
			
			mapping = mappingstack.Pop ();
		}
		
		void DoubleValue (string name, double value)
		{
			if (skip.DoSkip)
			{
				return;
			}
			
			((Settable<double>) mapping).Set (this.value, value);
			
			mapping = mappingstack.Pop ();
		}
		
		void BoolValue (string name, bool value)
		{
			if (skip.DoSkip)
			{
				return;
			}
			
			((Settable<bool>) mapping).Set (this.value, value);
			
			mapping = mappingstack.Pop ();
		}
		
		void NullValue (string name)
		{
			if (skip.DoSkip)
			{
				return;
			}
			
			// Null is assigned only when the property mapping is a Settable<object>, and the pop
			// happens either way.
			if (mapping is Settable<object>)	// support for parser.StrictMode() == false
			{
				((Settable<object>) mapping).Set (value, null);
			}
			mapping = mappingstack.Pop ();
		}
		
		/// <summary>
		/// The first pop undoes the push of the property mapping in BeginObject/BeginArray. The
		/// second undoes Member's push of the enclosing type mapping.
		/// </summary>
		void ObjectValue (string name, object value)
		{
			if (skip.DoSkip)
			{
				skip.Unskip ();	// skipping an object, not a value
				return;
			}
			
			mapping = mappingstack.Pop ();
			
			((Settable<object>) mapping).Set (this.value, value);
			
			mapping = mappingstack.Pop ();
		}
		
		void StringArrayElement (int index, string value)
		{
			// Peeks the list mapping pushed by BeginArray and creates the list on the first
			// element.
			object m = mappingstack.Peek ();
			LazyList al = (LazyList) this.value;
			if (al.Value == null)
			{
				al.Value = ((Instantiatable) m).New ();
			}
			((Addable) m).Add (al.Value, value);
		}
		
		private void LongArrayElement (int index, long value)
		{
			object m = mappingstack.Peek ();
			LazyList al = (LazyList) this.value;
			// The list mapping must create a List<long>, as the AddValue<T, long> from
			// TypeMapping.List does.
			List<long> list = (List<long>) al.Value;
			if (list == null)
			{
				al.Value = ((Instantiatable) m).New ();
				list = (List<long>) al.Value;
			}
			list.Add (value);
		}
		
		private void DoubleArrayElement (int index, double value)
		{
			object m = mappingstack.Peek ();
			LazyList al = (LazyList) this.value;
			List<double> list = (List<double>) al.Value;
			if (list == null)
			{
				al.Value = ((Instantiatable) m).New ();
				list = (List<double>) al.Value;
			}
			list.Add (value);
		}
		
		private void BoolArrayElement (int index, bool value)
		{
			object m = mappingstack.Peek ();
			LazyList al = (LazyList) this.value;
			List<bool> list = (List<bool>) al.Value;
			if (al.Value == null)
			{
				al.Value = ((Instantiatable) m).New ();
				list = (List<bool>) al.Value;
			}
			list.Add (value);
		}
		
		private void NullArrayElement (int index)
		{
			// ignored
		}
		
		private void ObjectArrayElement (int index, object value)
		{
			object m = mappingstack.Peek ();
			LazyList al = (LazyList) this.value;
			if (al.Value == null)
			{
				al.Value = ((Instantiatable) m).New ();
			}
			((Addable) m).Add (al.Value, value);
			// Restores the element type mapping for the next element object.
			mapping = ((Typed) m).Type ();
		}
		
		/// <summary>
		/// Lets an array's list be created only when its first element arrives.
		/// </summary>
		class LazyList
		{
			public LazyList () {}
			
			public object Value { get; set; }
			
			public LazyList Clear ()
			{
				Value = null;
				return this;
			}
		}
	}
}
