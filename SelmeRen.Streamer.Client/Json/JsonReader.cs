/*
 * Reads a JSON object whose first member must be a string type id, then fills an object through a
 * tree of Mapping subclasses. Each Mapping creates its instance in Begin, takes scalars by name
 * through setters or list items through IList.Add, and in End hands its finished value to its
 * parent. A Stack<Mapping> holds the enclosing mappings. A null current mapping marks an unmapped
 * member, whose values are dropped. Read needs TypeIdMemberName set and at least one Add call
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SelmeRen.Streamer.Json.Parser;
using ValueType = SelmeRen.Streamer.Json.JSON.ValueType;

namespace SelmeRen.Streamer.Json
{
	class JsonReader
	{
		private readonly JsonPullParser parser;
		
		private Dictionary<string, Mapping> typemappings;
		private string typeidmembername;
		
		public JsonReader ()
		{
			parser = new JsonPullParser ();
			typemappings = new Dictionary<string, Mapping> ();
		}
		
		/// <summary>
		/// Registering the same type id again replaces the earlier mapping.
		/// </summary>
		public void Add (string typeid, Mapping mapping)
		{
			if (typeid == null)
			{
				throw new ArgumentException ("Typeid cannot be null");
			}
			if (typeid.Length == 0)
			{
				throw new ArgumentException ("Typeid cannot be empty");
			}
			if (mapping == null)
			{
				throw new ArgumentException ("Mapping cannot be null");
			}
			typemappings [typeid] = mapping;
		}
		
		public string TypeIdMemberName
		{
			get 
			{ 
				return typeidmembername;
			}
			set 
			{
				if (value == null)
				{
					throw new ArgumentException ("Value cannot be null");
				}
				if (value.Length == 0)
				{
					throw new ArgumentException ("Value cannot be empty");
				}
				typeidmembername = value; 
			}
		}
		
		public object Read (char[] input, int offset)
		{
			if (typeidmembername == null)
			{
				throw new JsonMappingException ("type id member name not set");
			}
			if (typemappings.Count == 0)
			{
				throw new JsonMappingException ("No mappings defined");
			}
			
			parser.Init (input, offset);
			
			JsonElement json = new JsonElement ();
			
			if (!parser.Next (json))
			{
				throw new JsonMappingException ("Invalid json input");
			}
			if (json.Type != JsonElement.JsonElementType.BEGIN_OBJECT)
			{
				throw new JsonMappingException ("Input is not a json object");
			}
			// look for the first member - the typeid - everything after this depends on it
			if (!parser.Next (json))
			{
				throw new JsonMappingException ("Invalid json input");
			}
			// The MEMBER element carries both the name and the type of the following value. For
			// example, with TypeIdMemberName "type", {"type":"Foo",...} passes.
			if (json.Type != JsonElement.JsonElementType.MEMBER || json.Name.Value != typeidmembername || json.ValueType != ValueType.STRING)
			{
				throw new JsonMappingException ("Expected first member to be '{0}':{1} but was '{2}':{3}", typeidmembername, ValueType.STRING, json.Name.Value, json.ValueType);
			}
			// The next element holds the type id string itself.
			if (!parser.Next (json))
			{
				throw new JsonMappingException ("Invalid json input");
			}
			string typeid = ((StringValue) json.Value).Value;
			if (typeid == null || typeid.Length == 0)
			{
				throw new JsonMappingException ("Invalid type id '{0}'", typeid);
			}
			Mapping mapping;
			typemappings.TryGetValue (typeid, out mapping);
			if (mapping == null)
			{
				throw new JsonMappingException ("No mapping defined for type id '{0}'", typeid);
			}
			
			// populate the object
			Stack<Mapping> stack = new Stack<Mapping> ();
			stack.Push (mapping);
			
			// The root has no parent, so its End returns its value without passing it up.
			mapping.Begin (null);
			
			// Takes the value of each End call. The root's END_OBJECT comes last, so it ends as
			// the root instance.
			object result = null;
			
			while (parser.Next (json))
			{
				switch (json.Type)
				{
					case JsonElement.JsonElementType.BEGIN_OBJECT:
						if (json.Name == null && json.ArrayIndex < 0)
						{
							// not within an object container - at the start or multi-dimensional array member
							break;
						}
						// An object inside an array uses the Element mapping. Passing the current
						// mapping as parent makes End(index) append to it.
						if (json.ArrayIndex > -1)
						{
							Mapping p = mapping;
							stack.Push (mapping);
							mapping = mapping.Element;
							if (mapping != null)
							{
								mapping.Begin (p);
							}
						}
						else
						{
							// A null property mapping marks the member as unmapped. The stack is
							// still pushed so that the matching END pops back.
							Mapping p = mapping;
							stack.Push (mapping);
							mapping = mapping.Property (json.Name.Value);
							if (mapping != null)
							{
								mapping.Begin (p);
							}
						}
						break;
					case JsonElement.JsonElementType.END_OBJECT:
						// End(name) calls the parent's SetProperty and End(index) calls
						// AddElement, converting an ArrayList to object[] first.
						if (mapping == null)
						{
							// unmapped member - ignored
						}
						else if (json.Name != null)
						{
							result = mapping.End (json.Name.Value);
						}
						else
						{
							result = mapping.End (json.ArrayIndex);
						}
						mapping = stack.Pop ();
						break;
					case JsonElement.JsonElementType.BEGIN_ARRAY:
						if (json.Name == null && json.ArrayIndex < 0)
						{
							// not within an object container - at the start or multi-dimensional array member
							break;
						}
						if (json.ArrayIndex > -1)
						{
							throw new NotImplementedException ("Multidimensional arrays not supported");
						}
						Mapping q = mapping;
						stack.Push (mapping);
						// The property mapping's New must return an IList, because AddElement
						// casts to it.
						mapping = mapping.Property (json.Name.Value);
						if (mapping != null)
						{
							mapping.Begin (q);
						}
						break;
					case JsonElement.JsonElementType.END_ARRAY:
						if (mapping == null)
						{
							// unmapped member - ignored
						}
						else if (json.Name != null)
						{
							result = mapping.End (json.Name.Value);
						}
						else
						{
							result = mapping.End (json.ArrayIndex);
						}						
						mapping = stack.Pop ();
						break;
					case JsonElement.JsonElementType.MEMBER:
						// Names are carried by the following VALUE or BEGIN elements.
						break;
					case JsonElement.JsonElementType.VALUE:
						if (mapping == null)
						{
							break;
						}
						
						// NUMBER passes the parser's number value unconverted. NULL passes null.
						object rt = null;
						switch (json.ValueType)
						{
							case ValueType.STRING:
								rt = ((StringValue) json.Value).Value;
								break;
							case ValueType.NUMBER:
								rt = ((NumberValue) json.Value).Value;
								break;
							case ValueType.BOOL:
								rt = json.Value;
								break;
							case ValueType.NULL:
								rt = null;
								break;
						}
						if (json.ArrayIndex > -1)
						{
							mapping.AddElement (json.ArrayIndex, rt);
						}
						else
						{
							mapping.SetProperty (json.Name.Value, rt);
						}
						break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Subclasses supply New, register setters for scalar members and child mappings for object
		/// or array members, and set Element for array items. Begin sets the per-read parent and
		/// value.
		/// </summary>
		public abstract class Mapping
		{		
			private readonly Dictionary<string, Mapping> properties;
			private readonly Dictionary<string, Set> setters;
			
			private Mapping elementmapping;
			
			private Mapping parent;
			
			private object value;
			
			public Mapping ()
			{
				properties = new Dictionary<string, Mapping> ();
				setters = new Dictionary<string, Set> ();
			}
			
			protected abstract object New ();
			
			protected delegate void Set (object target, object value);
			
			protected void Add (string name, Mapping mapping)
			{
				if (name == null)
				{
					throw new ArgumentException ("Name cannot be null");
				}
				if (name.Length == 0)
				{
					throw new ArgumentException ("Name cannot be empty");
				}
				if (mapping == null)
				{
					throw new ArgumentException ("Mapping cannot be null");
				}
				properties [name] = mapping;
			}
			
			protected void Add (string name, Set setter)
			{
				if (name == null)
				{
					throw new ArgumentException ();
				}
				if (name.Length == 0)
				{
					throw new ArgumentException ();
				}
				if (setter == null)
				{
					throw new ArgumentException ();
				}
				
				setters[name] = setter;
			}
			
			public Mapping Property (string name)
			{
				Mapping mapping;
				properties.TryGetValue (name, out mapping);
				return mapping;
			}
			
			public Mapping Element
			{
				get 
				{ 
					return elementmapping;
				}
				protected set 
				{ 
					elementmapping = value; 
				}
			}
			
			public void Begin (Mapping parent)
			{
				this.parent = parent;
				value = New ();
			}
			
			/// <summary>
			/// Members with no registered setter are ignored.
			/// </summary>
			public void SetProperty (string name, object value)
			{
				Set setter;
				setters.TryGetValue (name, out setter);
				if (setter == null)
				{
					return;	// unspecified setter - ignored
				}
				setter (this.value, value);
			}
			
			/// <summary>
			/// The value must be an IList. Elements are appended in arrival order.
			/// </summary>
			public void AddElement (int index, object value)
			{
				((IList) this.value).Add (value);
			}
			
			public object End (string name)
			{
				value = IfListToArray (value);
				if (parent != null)
				{
					parent.SetProperty (name, value);
				}
				return value;
			}
			
			public object End (int index)
			{
				value = IfListToArray (value);
				if (parent != null)
				{
					parent.AddElement (index, value);
				}
				return value;
			}
			
			/// <summary>
			/// Only an ArrayList is converted, to object[] (3 items give object[3]). Other lists
			/// pass unchanged.
			/// </summary>
			private static object IfListToArray (object value)
			{
				if (value is ArrayList)
				{
					ArrayList al = (ArrayList) value;
					Array array = new Object[al.Count];
					al.CopyTo (array);
					value = array;
				}
				return value;
			}
			
			/// <summary>
			/// Each item is unboxed as Double and truncated to int, so 2.9 becomes 2. An item of
			/// any other type throws InvalidCastException.
			/// </summary>
			protected static int[] IntArray (object value)
			{
				IList list = (IList) value;
				int[] array = new int[list.Count];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (int) (Double) list[i];
				}
				return array;
			}
		}
	}
}
