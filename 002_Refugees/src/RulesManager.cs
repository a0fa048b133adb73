/*
 * Holds at most one rule per concrete type and routes activation, deactivation, lookup and saving
 * through that dictionary. A rule can be added by type name, which is resolved with Type.GetType
 * and created through its parameterless constructor. It can also be added as an instance, which
 * deactivates and replaces any rule of the same type. Removal deactivates the rule first. Loaded
 * rules are added without being activated; ActivateAll activates any rule that is inactive.
 */
using System;
using System.Collections.Generic;
using FastSerialization;

public class RulesManager : IFSSerializable
{
    private Dictionary<Type, Rule> rules = new Dictionary<Type, Rule>();

    public RulesManager() { }

    public void DeactivateAll()
    {
        foreach (Rule rule in rules.Values)
        {
            if (rule.IsActive())
            {
                rule.Deactivate();
            }
        }
    }

    public void ActivateAll()
    {
        foreach (Rule rule in rules.Values)
        {
            if (!rule.IsActive())
            {
                rule.Activate();
            }
        }
    }

    public void ActivateRule(string rule)
    {
        if (string.IsNullOrEmpty(rule))
        {
            return;
        }

        Type type = Type.GetType(rule);
        if (type == null)
        {
            return;
        }

        // A rule already present for this type is kept as it is, unlike ActivateRule(Rule), which
        // replaces it.
        if (!ContainsRule(type))
        {
            Rule r = Activator.CreateInstance(type) as Rule;
            ActivateRule(r);
        }
    }

    public void DeactivateRule(string rule)
    {
        if (string.IsNullOrEmpty(rule))
        {
            return;
        }

        Type type = Type.GetType(rule);
        if (type == null)
        {
            return;
        }

        DeactivateRule(type);
    }

    public void ActivateRule(Rule rule)
    {
        if (rules.ContainsKey(rule.GetType()))
        {
            // Removing the old entry first lets Dictionary.Add below succeed; without it, Add
            // would throw on the duplicate key.
            DeactivateRule(rules[rule.GetType()]);
        }
        rules.Add(rule.GetType(), rule);
        rule.Activate();
    }

    public void DeactivateRule(Rule rule)
    {
        if (rules.ContainsKey(rule.GetType()))
        {
            rule.Deactivate();
            rules.Remove(rule.GetType());
        }
    }

    public void DeactivateRule(Type type)
    {
        if (rules.ContainsKey(type))
        {
            rules[type].Deactivate();
            rules.Remove(type);
        }
    }

    public bool ContainsRule(Type type)
    {
        if (type == null)
        {
            return false;
        }

        if (rules.ContainsKey(type))
        {
            return true;
        }

        return false;
    }

    public Rule GetRule(Type type)
    {
        if (rules.ContainsKey(type))
        {
            return rules[type];
        }

        return null;
    }

    public T GetRule<T>() where T : Rule
    {
        if (rules.ContainsKey(typeof(T)))
        {
            return rules[typeof(T)] as T;
        }

        return null;
    }

    public void Clear()
    {
        // Deactivate runs over a copy of the values, so the dictionary is not being enumerated
        // while rules run their own deactivation code.
        foreach (Rule rule in new List<Rule>(rules.Values))
        {
            rule.Deactivate();
        }
        rules.Clear();
    }

    //FS

    public void OnSerialize(SMAP map)
    {
        FS_SerializationList<Rule> value = new FS_SerializationList<Rule>(rules.Values);
        map["rules"] = value;
    }

    public void OnDeserialize(SMAP map)
    {
        FS_SerializationList<Rule> list = FS_Utility.GetObjAs<FS_SerializationList<Rule>>(map, "rules");
        foreach (Rule rule in list)
        {
            // Add throws on a duplicate type, so this expects a manager that holds no rule of the
            // loaded types.
            rules.Add(rule.GetType(), rule);
        }
    }
}
