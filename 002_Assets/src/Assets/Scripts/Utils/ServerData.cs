using System;
using System.Collections;
using UnityEngine;

[ThisClassShouldBeRemoved]
public class ServerData
{
	public static bool FillData(object classObject, IDictionary dictionary)
    {
        // The dictionary is copied into a new Hashtable before filling.
        return FillData(classObject, new Hashtable(dictionary));
    }

    public static bool FillData(object classObject, Hashtable data)
    {
		string error = string.Empty;
		
		// Retrieve fields from class
		System.Reflection.FieldInfo[] fields = classObject.GetType().GetFields();
		
		if(fields == null) {
			Console.WriteLine( "No fields to check for class: " + classObject.GetType().Name );
			return false;
		}

		// Go through fields and find all that exist in the response dictionary
		foreach ( System.Reflection.FieldInfo finfo in fields ) {
			// Only public instance fields are matched by exact name, and extra keys are ignored.
			if ( data.ContainsKey( finfo.Name ) ) {
				// Enum conversion
				object objValue	= data[ finfo.Name ];
				// Enum fields are built from the value's unsigned integer form, so the data must
				// hold a numeric value.
				if ( finfo.FieldType.BaseType == typeof( Enum ) ) {
					objValue = Enum.ToObject( finfo.FieldType, Convert.ToUInt32( objValue ) );
				}
				
				// Set value
				finfo.SetValue( classObject, Convert.ChangeType( objValue, finfo.FieldType ));
			} else {
				// A missing key does not stop the loop; the other fields are still set, but the
				// method returns false.
				error = error + finfo.Name + "\n";
			}
		}
		
		// Missing params to fill
		if ( error.Length > 0 ) {
			Console.WriteLine( "Missing params: " + error + " in class: " + classObject.GetType().Name );
		}
		
		return error.Length == 0 ;
    }

    /// <summary>
    /// Converts a class object to a Hashtable object.  Each key/value will be the key/value
    /// of that respective property.
    /// </summary>
    /// <param name="classObject">Class object to parse.</param>
    /// <param name="data">Converted class.</param>
    /// <returns>True if class was parsed completely.</returns>
    public static bool ConvertToHashtable(object classObject, out Hashtable data)
    {
		data = null;

        // Retrieve fields from class
        System.Reflection.FieldInfo[] fields = classObject.GetType().GetFields();
        
        if (fields == null)
        {
            Console.WriteLine("No fields to check for class: " + classObject.GetType().Name);
            return false;
        }

        // Go through fields and find all that exist in the response dictionary
        data = new Hashtable();

        foreach (System.Reflection.FieldInfo finfo in fields)
        {
            // Stores the fields' current values keyed by field name, overwriting nothing else.
            data[finfo.Name] = finfo.GetValue(classObject);
        }

        return true;
    }
}
