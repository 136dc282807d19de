/*
 * Copies values between plain objects and string-keyed dictionaries (such as parsed JSON) using
 * reflection over public non-static fields and public properties. Fill walks the object's members,
 * looks each name up in the dictionary, and converts the value by kind: enum, IList, fillable
 * class, or anything else via Convert.ChangeType. It recurses through FillClass and FillList for
 * nested classes and lists. ToDictionary does the reverse through ClassToDictionary and
 * ListToDictionary, optionally turning nested parts into JSON strings. Fill can read those strings
 * back. DoesClassMatchData checks that member names and dictionary keys pair up exactly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using Velverix.Utilities;
using Velverix.Utilities.MiniJSON;

namespace Velverix.Utilities
{
	public class DataFiller
	{

		/// <summary>
		/// Marks a member to be left out of the name comparison in DoesClassMatchData; Fill and
		/// ToDictionary do not check it.
		/// </summary>
		public class IgnoreAttribute : Attribute { }
		
		/// <summary>
		/// Wraps either a FieldInfo or a PropertyInfo so the fill and export code can read, write
		/// and get the type of a member without branching on its kind.
		/// </summary>
		public class DataInfo
		{
			private FieldInfo fieldInfo;
			private PropertyInfo propertyInfo;
			public MemberInfo Info
			{
				set
				{
					// A field is tried first, so when the assigned MemberInfo is a FieldInfo the
					// property slot keeps whatever it held before.
					fieldInfo = value as FieldInfo;
					if (fieldInfo == null)
					{
						propertyInfo = value as PropertyInfo;
					};
					if (fieldInfo == null && propertyInfo == null)
					{
						Debug.LogError("Unknown member info type!");
					};
				}
				get
				{
					if (fieldInfo != null)
					{
						return fieldInfo;
					};
					if (propertyInfo != null)
					{
						return propertyInfo;
					};

					Debug.LogError("(Velverix) No info set!");
					return null;
				}
			}

			/// <summary>
			/// Gives the declared type of the member, not the runtime type of its current value, so
			/// the converters choose a branch from the declaration.
			/// </summary>
			public Type Type
			{
				get
				{
					if (fieldInfo != null)
					{
						return fieldInfo.FieldType;
					};
					if (propertyInfo != null)
					{
						return propertyInfo.PropertyType;
					};

					Debug.LogError("(Velverix) No info set!");
					return null;
				}
			}

			public FieldInfo Field
			{
				get
				{
					return fieldInfo;
				}
			}

			public PropertyInfo Property
			{
				get
				{
					return propertyInfo;
				}
			}

			/// <summary>
			/// The index is only passed to properties, for indexers; fields ignore it.
			/// </summary>
			public void SetValue(object obj, object value, object[] index = null)
			{
				if (fieldInfo != null)
				{
					fieldInfo.SetValue(obj, value);
				}
				else if (propertyInfo != null)
				{
					propertyInfo.SetValue(obj, value, index);
				}
				else
				{
					Debug.LogError("(Velverix) No info set!");
				}
			}

            public object GetValue(object obj, object[] index = null)
            {
                if (fieldInfo != null)
                {
                    return fieldInfo.GetValue(obj);
                }
                else if (propertyInfo != null)
                {
                    return propertyInfo.GetValue(obj, index);
                }
                else
                {
                    Debug.LogError("(Velverix) No info set!");
					return null;
                }
            }
        }

		public static bool DoesClassMatchData(object classObject, Dictionary<string, object> dataSource)
		{
			List<DataInfo> classDataInfo = GetDataInfo(classObject);
			// Works on a copy so removing matched keys never changes the caller's dictionary.
			Dictionary<string, object> data = new Dictionary<string, object>(dataSource);

			classDataInfo.RemoveAll((i) => {
				return DoSkipMember(i);
			});

			bool matches = true;

			// Remove each member from the data
			foreach (DataInfo info in classDataInfo)
			{
				// Each remaining member must appear as a key. For example, with members {a, b} and
				// keys {a, c}, b is missing, so the result is false.
				if (!data.Remove(info.Info.Name))
				{
					matches = false;
                    Debug.LogWarning("Data did not contain: " + info.Info.Name);
				}
			}

			// Leftover keys only matter when no member was missing; in the example above, c is
			// still logged as extra below but does not change the already false result.
			if (matches == true)
			{
				// data still contains members... bad!
				matches = data.Count == 0;
			}
			foreach (KeyValuePair<string, object> e in data)
			{
				Debug.LogWarning("Class did not contain: " + e.Key);
			}

			return matches;
		}

        /// <summary>
        /// Looks through inherited attributes too, since GetCustomAttributes is called with true.
        /// </summary>
        private static bool DoSkipMember(DataInfo info)
        {
            // Skip if Ignore attribute
            object[] at = info.Info.GetCustomAttributes(true);
            for (int j = 0; j < at.Length; j++)
            {
                object attributeObj = at[j];
                if (attributeObj is IgnoreAttribute)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the members that Fill and DoesClassMatchData work on: public fields without
        /// static ones, and every property GetProperties returns, with no static filtering.
        /// </summary>
        private static List<DataInfo> GetDataInfo(object classObject)
		{
			List<DataInfo> infos = new List<DataInfo>();
			Type type = classObject.GetType();

			FieldInfo[] fields = type.GetFields();
			FieldInfo field;
			for (int i = 0; i < fields.Length; i++)
			{
				field = fields[i];
				if (!field.IsStatic)
					infos.Add(new DataInfo { Info = field });
			}
			PropertyInfo[] properties = type.GetProperties();
			PropertyInfo property;
			for (int i = 0; i < properties.Length; i++)
			{
				property = properties[i];
				infos.Add(new DataInfo { Info = property });
			}

			return infos;
		}

		public static bool Fill(object classObject, Dictionary<string, object> data)
		{
			// The IList type is looked up once here and passed down the recursion so every level
			// tests list-ness against the same Type.
			Type iListType = typeof(IList);
			return FillClass(classObject, data, iListType);
		}

		/// <summary>
		/// Always returns true; a failed member is logged to the console and skipped, which leaves
		/// its old value in place.
		/// </summary>
		private static bool FillClass(object classObject, Dictionary<string, object> data, Type iListType)
		{
			List<DataInfo> dataInfos = GetDataInfo(classObject);
			DataInfo info;
			Type type;
			object value;
			for(int i=0; i<dataInfos.Count; i++)
			{
				info = dataInfos[i];

                // Skip if not in data
                if (!data.ContainsKey(info.Info.Name))
                {
                    continue;
                }
				
				type = info.Type;
				value = data[info.Info.Name];

				if (type.IsEnum)
				{
					// Numbers and numeric strings go through Convert.ToInt32, so 2 and "2" both
					// work. "Red" makes the conversion throw, and then it is parsed by name,
					// ignoring case.
					try 
					{
						info.SetValue(classObject, Enum.ToObject(type, Convert.ToInt32(value)), null);
					}
					catch
					{
						try
						{
							info.SetValue(classObject, Enum.Parse(type, Convert.ToString(value), true), null);
						}
						catch
						{
							Console.WriteLine("Failed to convert value to enum: " + info.Info.Name);
						}
					}
				}
				else if (iListType.IsAssignableFrom(type))
				{
					IList list = value as IList;
					// An existing list instance is reused and refilled; a new one is created only
					// when the member is null.
					object subFields = info.GetValue(classObject, null);
					if (subFields == null)
					{
						try
						{
							subFields = Activator.CreateInstance(info.Type);
							info.SetValue(classObject, subFields, null);
						}
						catch(Exception e)
						{
							Console.WriteLine("Failed to create list type: " + type.ToString() + ", message: " + e.Message);
							continue;
						}
					}
                    // Accepts a JSON array string in place of a list, matching what ToDictionary
                    // writes when subClassAndListToJson is true.
                    if (list == null)
                    {
                        string valueStr = value as string;
                        if (valueStr != null)
                        {
                            list = Json.Deserialize(valueStr) as IList;
                        }
                    }
					IList subFieldsList = subFields as IList;
					// If there is no usable source list, the member is left holding the (possibly
					// new) empty or old list instance.
					if (!FillList(ref list, ref subFieldsList, iListType))
					{
						continue;
					}
				}
				else if (type.IsClass && !type.IsAbstract && !type.IsSealed)
				{
					// Unlike the list branch, a fresh instance always replaces the current value.
					// String is sealed, so string members skip this branch and are set through
					// ChangeType below.
					try {
						object subClassObject = Activator.CreateInstance(type);

                        // The nested value may be a dictionary or a JSON object string produced by
                        // ToDictionary with JSON output.
                        Dictionary<string, object> subClassDictionary = value as Dictionary<string, object>;
                        if(subClassDictionary == null)
                        {
                            string subClassDictionaryStr = value as string;
                            if(subClassDictionaryStr != null)
                            {
                                subClassDictionary = Json.Deserialize(subClassDictionaryStr) as Dictionary<string, object>;
                            }
                        }

						FillClass(subClassObject, subClassDictionary, iListType);
						info.SetValue(classObject, subClassObject, null);
					}
					catch(Exception e)
					{
						Console.WriteLine("Failed to create class type: " + type.ToString() + ", message: " + e.Message);
					}
				}
				else
				{
					try{
						// Handles numeric widening and narrowing, e.g. a long 5 becomes an int 5;
						// "abc" into an int throws and the member is left unchanged.
						info.SetValue(classObject, Convert.ChangeType(value, type), null);
					}
					catch(Exception e)
					{
						Console.WriteLine("Failed to set value of field: " + type.Name.ToString() + ", message: " + e.Message);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Replaces the contents of destination with converted copies of source. It returns false
		/// when either list is null or a whole-list failure occurs, and false after partial success
		/// when some element failed.
		/// </summary>
		private static bool FillList(ref IList source, ref IList destination, Type iListType)
		{
			if (source == null)
			{
				return false;
			}
			if (destination == null)
			{
				return false;
			}

			bool allGood = true;
			try {
				// Clearing first means the result mirrors the source exactly rather than appending
				// to old entries.
				destination.Clear();
				object o;
				for(int i=0; i<source.Count; i++)
				{
					o = source[i];
					// The element type comes from the destination's first generic argument, e.g.
					// MyItem for List<MyItem>.
					Type type = destination.GetType().GetGenericArguments()[0];
					if (type.IsClass && !type.IsSealed && !type.IsAbstract)
					{
						try {
							object subClassObject = Activator.CreateInstance(type);
							// The new object is added before it is filled, so it stays in the list
							// even if filling it fails partway.
							destination.Add(subClassObject);

							Dictionary<string, object> subClassDictionary = o as Dictionary<string, object>;
                            if(subClassDictionary == null)
                            {
                                string subClassDictionaryStr = o as string;
                                if(subClassDictionaryStr != null)
                                {
                                    subClassDictionary = Json.Deserialize(subClassDictionaryStr) as Dictionary<string, object>;
                                }
                            }

							FillClass(subClassObject, subClassDictionary, iListType);
						}
						catch(Exception e)
						{
							Console.WriteLine("Failed to create class type: " + type.ToString() + " in list, message: " + e.Message);
							allGood = false;
						}
					}
					else if (type.IsEnum)
					{
						try 
						{
							object enumValue = Enum.ToObject(type, Convert.ToInt32(o));
							destination.Add(enumValue);
						}
						catch
						{
							try
							{
								object enumValue = Enum.Parse(type, Convert.ToString(o), true);
								destination.Add(enumValue);
							}
							catch(Exception e)
							{
								Console.WriteLine("Failed to convert value to enum: " + type.ToString() + ", message: " + e.Message);
								allGood = false;
							}
						}
					}
					else
					{
						// Other elements are added as they are, with no ChangeType conversion, so
						// the source element must already fit the list's element type.
						destination.Add(o);
					}
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Failed to fill list! message: " + e.Message);
				return false;
			}

			return allGood;
		}

		/// <summary>
		/// The out dictionary is always replaced by a new one. A false result still hands back
		/// whatever members were written.
		/// </summary>
		public static bool ToDictionary(object classObject, out Dictionary<string, object> data, bool subClassAndListToJson = false)
		{
			data = null;
			return ClassToDictionary(ref data, classObject, subClassAndListToJson);
		}

		private static bool ClassToDictionary(ref Dictionary<string, object> data, object classObject, bool subClassAndListToJson)
		{
			// Uses the same member selection as GetDataInfo, so IgnoreAttribute does not exclude
			// anything from the output either.
			List<DataInfo> dataInfos = new List<DataInfo>();
			Type type = classObject.GetType();
			FieldInfo[] fields = type.GetFields();
			FieldInfo field;
			for (int i = 0; i < fields.Length; i++)
			{
				field = fields[i];
				if (!field.IsStatic)
					dataInfos.Add(new DataInfo { Info = field });
			};
			PropertyInfo[] properties = type.GetProperties();
			PropertyInfo property;
			for (int i = 0; i < properties.Length; i++)
			{
				property = properties[i];
				dataInfos.Add(new DataInfo { Info = property });
			};
			
			bool allGood = true;
			
			data = new Dictionary<string, object>();
			DataInfo dataInfo;
			object value;
			Type valueType;
			for(int i=0; i<dataInfos.Count; i++)
			{
				dataInfo = dataInfos[i];
				value = dataInfo.GetValue(classObject);
				valueType = dataInfo.Type;
				// Null members are omitted from the output and mark the result false, but the rest
				// are still written.
				if(value == null)
				{
					Console.WriteLine("No value in field! fieldName:" + dataInfo.Info.Name);
					allGood = false;
					continue;
				}
				
				if(valueType.IsEnum)
				{
					try
					{
						// Enums are written by name, which Fill reads back through its Enum.Parse
						// fallback.
						data.Add(dataInfo.Info.Name, value.ToString());
					}
					catch(Exception e)
					{
						Console.WriteLine("Failed to write enum to Dictionary<string, object>. Field:" + dataInfo.Info.Name + ", message: " + e.Message);
						allGood = false;
					}
				}else if (typeof(IList).IsAssignableFrom(valueType))
				{
					IList list = value as IList;
					List<object> outList = new List<object>();
					if (ListToDictionary(ref list, outList, subClassAndListToJson))
					{
                        // The flag is passed into the recursion, so nested levels are already
                        // strings inside the outer JSON; Fill deserializes each level as it
                        // descends.
                        if (subClassAndListToJson)
                        {
                            data.Add(dataInfo.Info.Name, Json.Serialize(outList));
                        }
                        else
                        {
                            data.Add(dataInfo.Info.Name, outList);
                        }
					}
					else
					{
						Console.WriteLine("Failed to write list to Dictionary<string, object>. Field:" + valueType.Name);
						allGood = false;
					}
				}
				else if(valueType.IsClass && !valueType.IsSealed && !valueType.IsAbstract)
				{
					Dictionary<string, object> subData = null;
					if (ClassToDictionary(ref subData, value, subClassAndListToJson))
					{
                        if (subClassAndListToJson)
                        {
                            data.Add(dataInfo.Info.Name, Json.Serialize(subData));
                        }
                        else
                        {
                            data.Add(dataInfo.Info.Name, subData);
                        }
					}
					else
					{
						Console.WriteLine("Failed to write class to Dictionary<string, object>. Field:" + valueType.Name);
						allGood = false;
					}
				}
				else
				{
					data.Add(dataInfo.Info.Name, value);
				}
			}
			return allGood;
		}

		/// <summary>
		/// Unlike FillList, this picks each element's branch from its runtime type, so a list of a
		/// base type exports subclass members too.
		/// </summary>
		private static bool ListToDictionary(ref IList list, List<object> destinationList, bool subClassAndListToJson)
		{
			bool allGood = true;

			object o;
			for(int i=0; i<list.Count; i++)
			{
				o = list[i];
				// Null elements are kept as nulls so positions line up with the source list.
				if (o == null)
				{
					destinationList.Add(null);
					continue;
				}
				Type type = o.GetType();
				
				if(type.IsClass && !type.IsSealed && !type.IsAbstract)
				{
					Dictionary<string, object> subData = null;
					if (ClassToDictionary(ref subData, o, subClassAndListToJson))
					{
                        if (subClassAndListToJson)
                        {
                            destinationList.Add(Json.Serialize(subData));
                        }
                        else
                        {
                            destinationList.Add(subData);
                        }
					}
					else
					{
						// A class element that fails to convert is dropped from the output, so the
						// exported list can be shorter than the source.
						allGood = false;
						continue;
					}
				}
				else if(type.IsEnum)
				{
					try{
						destinationList.Add(o.ToString());
					}
					catch(Exception e)
					{
						Console.WriteLine("Failed to write enum to list. Field:" + type.Name + ", message: " + e.Message);
						allGood = false;
					}
				}
				else
				{
					destinationList.Add(o);
				}
			}
			
			return allGood;
		}
	}

} // namespace Velverix.Utilities
