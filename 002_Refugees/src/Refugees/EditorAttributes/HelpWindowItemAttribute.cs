/*
 * Registers help text entries under named lists and gathers them from this assembly by reflection.
 * Each attribute instance adds itself to the shared static AllAttributes dictionary in its
 * constructor. The dictionary therefore fills whenever the runtime builds these attributes, which
 * GetCustomAttributes does on each call. LoadAllAttributes empties the dictionary, triggers those
 * constructions for every type, public field and public property, and then sets
 * AllAttributesLoaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Refugees.EditorAttributes
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public class HelpWindowItemAttribute : Attribute
	{
		/// <summary>
		/// Keyed by TargetList. Each list holds its entries in the order their attributes were
		/// constructed.
		/// </summary>
		public static Dictionary<string, List<HelpWindowItemAttribute>> AllAttributes = new Dictionary<string, List<HelpWindowItemAttribute>>();
		public static bool AllAttributesLoaded = false;

		public string TargetList;
		public string Text;

		public HelpWindowItemAttribute (string targetList, string text)
		{
			TargetList = targetList;
			Text = text;

			if(!AllAttributes.ContainsKey(TargetList))
			{
				AllAttributes.Add(TargetList, new List<HelpWindowItemAttribute>());
			}

			AllAttributes[TargetList].Add(this);
		}

		/// <summary>
		/// Descriptions can only be attached to custom attributes, now you can assign a help entry at usage site.
		/// </summary>
		public static void LoadAllAttributes()
		{
			if(AllAttributes == null)
			{
				AllAttributes = new Dictionary<string, List<HelpWindowItemAttribute>>();
			}
			else
			{
				// Clearing first matters because each reflection pass constructs fresh instances
				// that append themselves, so a second load without it would list every entry
				// twice.
				AllAttributes.Clear();
			}

			Type[] currentTypes = Assembly.GetAssembly(typeof(HelpWindowItemAttribute)).GetTypes();

			// Only type-level attributes, public fields and public properties are scanned;
			// attributes on methods or non-public members are not gathered.
			foreach(Type type in currentTypes)
			{
				List<object> allAttribute = new List<object>();
				
				// Adding attributes from classes
				foreach(object attr in type.GetCustomAttributes(typeof(HelpWindowItemAttribute), false))
				{
					allAttribute.Add(attr);
				}
				
				// Adding atributes from fields 
				FieldInfo[] fieldInfos = type.GetFields();
				foreach(FieldInfo fieldInfo in fieldInfos)
				{
					foreach(object attr in fieldInfo.GetCustomAttributes(typeof(HelpWindowItemAttribute), false))
					{
						allAttribute.Add(attr);
					}
				}
				
				// Adding attributes from properties
				PropertyInfo[] propertyInfos = type.GetProperties();
				foreach(PropertyInfo propertyInfo in propertyInfos)
				{
					foreach(object attr in propertyInfo.GetCustomAttributes(typeof(HelpWindowItemAttribute), false))
					{
						allAttribute.Add(attr);
					}
				}

				// Loading atributes from all sources
				foreach(object attr in allAttribute)
				{
					HelpWindowItemAttribute descriptorAttr = (HelpWindowItemAttribute)attr;
					
					if(!AllAttributes.ContainsKey(descriptorAttr.TargetList))
					{
						AllAttributes.Add(descriptorAttr.TargetList, new List<HelpWindowItemAttribute>());
					}
				}
			}

			AllAttributesLoaded = true;
		}
	}
}
