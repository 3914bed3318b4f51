/*
 * Tree of settings nodes, each holding named string values and child nodes, saved to and loaded
 * from XML recursively, with each child's subtree in a sub-element named after it. Assigning
 * parent registers a node or value with its parent, so the tree must be built that way before Save
 * or Load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;

public class Values
{
	private Values _parent;

	internal List<Values> childs = new List<Values>();
	
	internal List<Value> values = new List<Value>();

	internal Values parent
    {
		get { return _parent; }
		set {
			if (_parent != value) {
				_parent = value;
				_parent.childs.Add(this);
			}
		}
	}
	
	internal virtual string GetName () {
    	return GetType().Name;
	}

	internal virtual void Save (XmlElement xml)
    {
        for (int i = 0; i < values.Count; i++)
        {
        	values[i].Save(xml);
        }
        
        for (int i = 0; i < childs.Count; i++) {
        	childs[i].Save( nHelp.Add(xml, childs[i].GetName() ));
        }
	}

	/// <summary>
	/// A failing value is logged and skipped so the rest still load; child loads are not wrapped.
	/// </summary>
	internal virtual void Load (XmlElement xml) {
        for (int i = 0; i < values.Count; i++)
        {
        	try {
        		values[i].Load(xml);
        	} catch (System.Exception e) {
        		Debug.LogError(e);
        	}
        }

		for (int i = 0; i < childs.Count; i++) {
			childs[i].Load( nHelp.Get(xml, childs[i].GetName()) );
		}
	}

	/// <summary>
	/// Depth-first search matching the button's name against value names, checking this node's own
	/// values before its children.
	/// </summary>
	internal virtual Value FindValue (MenuButton it) {
		for (int i = 0; i < values.Count; i++) {
			if (values[i].GetName() == it.name) {
				return values[i];
			}
		}
		
		for (int i = 0; i < childs.Count; i++) {
			var r = childs[i].FindValue(it);
			if (r != null) {
				return r;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Children are reset with false so the settings are saved only once, by the node the call
	/// started from.
	/// </summary>
	internal virtual void ToDef (bool isNeedSave = true) {
		for (int i = 0; i < values.Count; i++) {
			values[i].ToDef();
		}
		
		for (int i = 0; i < childs.Count; i++) {
			childs[i].ToDef(false);
		}
			
		if (isNeedSave) {
			SettingsValues.me.Save();
		}
	}
	
	internal class Value {
		private Values _parent;
		protected string strValue = "strValue";

		internal Values parent {
			get { return _parent; }
			set {
				if (_parent != value) {
					_parent = value;
					if (_parent != null) {
						_parent.values.Add(this);
					}
				}
			}
		}

		/// <summary>
		/// Names default to the runtime type name, so they key both the XML entries and the button
		/// lookups.
		/// </summary>
		internal virtual string GetName () {
	    	return GetType().Name;
		}

		internal virtual string GetValue () {
			return strValue;
		}
		
		internal virtual void SetValue (string val) {
			strValue = val;
		}

		internal virtual void Save (XmlElement to) {
			nHelp.SetString(to, GetName(), GetValue());
		}
		
		internal virtual void Load (XmlElement of) {
			SetValue( nHelp.GetString(of, GetName(), GetValue()) );
		}

		internal virtual void Init (MenuButton it) {
			
		}
		
		internal virtual void ToDef () {
		}
	}
}
