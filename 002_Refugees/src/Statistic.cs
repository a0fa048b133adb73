/*
 * Registry that holds at most one active statistic recorder per exact type. Init creates, stores
 * and activates a recorder, returning false if that type is already registered; CloseRecorder
 * removes the recorder and then deactivates it.
 */
using System.Collections.Generic;


public static class Statistic
{
    public abstract class StatisticRecorder
    {
        public abstract void Activate();
        public abstract void Deactivate();
    }


    static Dictionary<System.Type, StatisticRecorder> recorders;


    public static bool Init<T>() where T:StatisticRecorder, new()
    {
        if (recorders == null)

            recorders = new Dictionary<System.Type, StatisticRecorder>();


        if (recorders.ContainsKey(typeof(T)))
            return false;

        T recorder = new T();
        
        recorders.Add(typeof(T), recorder);


        recorder.Activate();
        return true;
    }


    public static T GetRecorder<T>() where T: StatisticRecorder
    {
        // The dictionary is created by the first Init, so an Init must run before this or
        // CloseRecorder. Lookup is by exact type, not by base type.
        if (!recorders.ContainsKey(typeof(T)))
            return null;

        return (T)recorders[typeof(T)];
    }

    public static bool CloseRecorder<T>() where T:StatisticRecorder
    {
        if (!recorders.ContainsKey(typeof(T)))
            return false;

        T rec = (T)recorders[typeof(T)];
        recorders.Remove(typeof(T));

        rec.Deactivate();

        return true;
    }

}
