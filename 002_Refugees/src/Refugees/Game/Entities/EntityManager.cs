/*
 * Keeps two static registries: prototypes parsed from data files and keyed by entity ID, and live
 * instances keyed by a generated instance ID. LoadEntity reads text from Unity Resources, from a
 * resources library or from an external folder, depending on loadType. It parses the text with the
 * SM serializer into an SMAP, fills a fresh T through OnDeserialize and caches it, so each ID is
 * parsed once. Instantiate copies a prototype, loading it on first use, gives the copy an instance
 * ID, registers it and then calls OnCreated. DeleteInstance unregisters an instance and then calls
 * OnDestroyed.
 */
using FastSerialization;
using FastSerialization.SM;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.Entities;
using Refugees.Util;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Refugees.Game.Entities {
  public static class EntityManager {
    /// <summary>
    /// Prototype cache. LoadEntity is the only method that fills it; UnloadEntity and Clear empty
    /// it.
    /// </summary>
    private static Dictionary<string, Entity> entities = new Dictionary<string, Entity>( );
    /// <summary>
    /// Live instances. Dictionary.Add throws on a repeated InstanceID, so every registration needs
    /// a unique ID.
    /// </summary>
    private static Dictionary<string, Entity> instances = new Dictionary<string, Entity>( );
    /// <summary>
    /// Appended to generated IDs and only ever incremented; Clear does not reset it.
    /// </summary>
    public static int instancesSpawned { get; private set; }

    /// <summary>
    /// Picks both the root folder and the loading branch. Prototypes already cached keep the source
    /// they were first read from.
    /// </summary>
    public static ENTITY_LOAD_TYPE loadType = ENTITY_LOAD_TYPE.RESOURCES;

    public static bool InstanceExist ( string instanceID ) {
      if ( instanceID == null )
        return false;

      return instances.ContainsKey( instanceID );
    }

    /// <summary>
    /// Registers an already built instance under its existing InstanceID without calling OnCreated.
    /// </summary>
    public static void AddLoadedInstance ( Entity instance ) {
      instances.Add( instance.InstanceID, instance );
    }

    /// <summary>
    /// Same as AddLoadedInstance for each element in enumeration order; a duplicate ID throws
    /// partway, leaving the earlier elements registered.
    /// </summary>
    public static void AddLoadedInstances<T> ( IEnumerable<T> entities ) where T : Entity {
      var enumer = entities.GetEnumerator( );
      while ( enumer.MoveNext( ) )
        instances.Add( enumer.Current.InstanceID, enumer.Current );
    }

    /// <summary>
    /// Always makes a fresh ID: the copy's hash digits followed by the counter, e.g. hash 12345 and
    /// counter 7 give "123457".
    /// </summary>
    public static T Instantiate<T> ( T obj ) where T : Entity, new() {
      var instance = obj.Copy( ) as T;
      instance.InstanceID = string.Format( "{0}{1}", instance.GetHashCode( ), instancesSpawned++ );
      instances.Add( instance.InstanceID, instance );
      instance.OnCreated( );
      return instance;
    }

    /// <summary>
    /// Loads the prototype on first request. Unlike the overload above, it keeps any InstanceID the
    /// copy already carries, so a prototype holding a non-empty ID can be instantiated only once
    /// before Add throws.
    /// </summary>
    public static T Instantiate<T> ( string entityID ) where T : Entity, new() {
      if ( !entities.ContainsKey( entityID ) )
        LoadEntity<T>( entityID );

      // If the cached prototype is not a T, the as-cast gives null and Copy fails.
      var instance = ( entities[entityID] as T ).Copy( ) as T;

      if ( string.IsNullOrEmpty( instance.InstanceID ) )
        instance.InstanceID = string.Format( "{0}{1}", instance.GetHashCode( ), instancesSpawned++ );

      instances.Add( instance.InstanceID, instance );
      instance.OnCreated( );
      return instance;
    }

    /// <summary>
    /// Results keep the order of the IDs; each ID goes through the single-ID overload.
    /// </summary>
    public static T[] Instantiate<T> ( params string[] entitiesIDs ) where T : Entity, new() {
      T[] ts = new T[entitiesIDs.Length];
      for ( int i = 0; i < entitiesIDs.Length; i++ )
        ts[i] = Instantiate<T>( entitiesIDs[i] );

      return ts;
    }

    /// <summary>
    /// Each element is copied as an independent instance with its own new ID.
    /// </summary>
    public static List<T> Instantiate<T> ( IEnumerable<T> items ) where T : Entity, new() {
      var enumer = items.GetEnumerator( );
      List<T> tss = new List<T>( );

      while ( enumer.MoveNext( ) ) {
        tss.Add( Instantiate<T>( enumer.Current ) );
      }

      return tss;
    }

    public static List<T> Instantiate<T> ( IEnumerable<string> items ) where T : Entity, new() {
      var enumer = items.GetEnumerator( );
      List<T> tss = new List<T>( );

      while ( enumer.MoveNext( ) ) {
        tss.Add( Instantiate<T>( enumer.Current ) );
      }

      return tss;
    }

    /// <summary>
    /// An unknown ID throws from the indexer before anything changes. The instance is removed
    /// before OnDestroyed runs, so the handler no longer finds itself registered.
    /// </summary>
    public static void DeleteInstance ( string instanceID ) {
      var instance = instances[instanceID];
      instances.Remove( instanceID );
      instance.OnDestroyed( );
    }

    public static void DeleteInstance ( Entity instance ) {
      DeleteInstance( instance.InstanceID );
    }

    /// <summary>
    /// Returns null both when the ID is missing and when the stored instance is not a T.
    /// </summary>
    public static T GetInstance<T> ( string uniqueID ) where T : Entity, new() {
      if ( !instances.ContainsKey( uniqueID ) )
        return null;

      return instances[uniqueID] as T;
    }

    /// <summary>
    /// An instance is reused only when instanceID is non-empty and registered; in every other case
    /// a new one is built from dataID and isNew is true.
    /// </summary>
    public static T GetOrInstantiate<T> ( string dataID, string instanceID, out bool isNew ) where T : Entity, new() {
      if ( ( !string.IsNullOrEmpty( instanceID ) ) && instances.ContainsKey( instanceID ) ) {
        isNew = false;
        return instances[instanceID] as T;
      } else {
        isNew = true;
        // Если нет экземпляра с InstanceID, но мы можем получить информацию о данных
        return Instantiate<T>( dataID );
      }
    }

    public static T GetOrInstantiate<T> ( string dataID, string instanceID ) where T : Entity, new() {
      bool b;
      return GetOrInstantiate<T>( dataID, instanceID, out b );
    }

    /// <summary>
    /// Joins a base folder chosen by loadType with a subfolder chosen by exact type, e.g. RESOURCES
    /// with Item gives "Data/Items/". Subclasses get no subfolder. An unknown loadType leaves only
    /// the subfolder, because appending to a null string gives just the appended text.
    /// </summary>
    private static string GetRootPath<T> ( ) where T : Entity, new() {
      string rootPath;

      switch ( loadType ) {
        case ENTITY_LOAD_TYPE.RESOURCES:
          rootPath = "Data/";
          break;
        case ENTITY_LOAD_TYPE.LIBRARY:
          rootPath = "Resources/Data/";
          break;
        case ENTITY_LOAD_TYPE.EXTERNAL:
          rootPath = PATHES.GetDataPath( ) + "/";
          break;
        default:
          rootPath = null;
          break;
      }

      if ( typeof( T ) == typeof( PawnsGroup ) )
        rootPath += "Groups/";
      else if ( typeof( T ) == typeof( Item ) )
        rootPath += "Items/";
      else if ( typeof( T ) == typeof( Pawn ) )
        rootPath += "Pawns/";

      return rootPath;
    }

    /// <summary>
    /// Cached prototypes are returned as they are. Otherwise all three branches parse into an SMAP,
    /// fill a new T from it and cache it under entityID.
    /// </summary>
    public static T LoadEntity<T> ( string entityID ) where T : Entity, new() {
      if ( entities.ContainsKey( entityID ) )
        return entities[entityID] as T;

      string path = GetRootPath<T>( );
      path += entityID;

      if ( loadType == ENTITY_LOAD_TYPE.RESOURCES ) {
        // Resources.Load expects a path relative to a Resources folder with no file extension.
        TextAsset asset = Resources.Load<TextAsset>( path );

        RDEBUG.ASSERT( asset == null, "Coudn't load, because target file doesn't exist \"{0}\"", entityID );
        // RESOURCES
        using ( MemoryStream memStream = new MemoryStream( ) ) {
          // The text is written into a memory stream because the serializer reads from a stream.
          // Flush pushes the buffered characters into memStream before it is rewound.
          StreamWriter writer = new StreamWriter( memStream );
          writer.Write( asset.text );
          writer.Flush( );

          // Rewinding is needed, or the serializer would start reading at the end of what was just
          // written.
          memStream.Position = 0;
          SMAP map = new SMAP( );
          FS_Serializer serializer = new SM_Serializer( map, memStream );
          serializer.Read( );

          serializer.Close( );
          writer.Close( );
          memStream.Close( );

          // T's parameterless constructor gives defaults, and OnDeserialize then overwrites them
          // from the map.
          var entity = new T( );
          entity.OnDeserialize( map );

          entities.Add( entityID, entity );

          return entity;
        }
      } else if ( loadType == ENTITY_LOAD_TYPE.LIBRARY ) {
        // Same pipeline as the Resources branch, but the text comes from the "ResourcesLib"
        // library.
        TextAsset asset = ResourcesLibrary.LoadText( "ResourcesLib", path );

        RDEBUG.ASSERT( asset == null, "Coudn't find \"{0}\"", entityID );

        using ( MemoryStream memStream = new MemoryStream( ) ) {
          StreamWriter writer = new StreamWriter( memStream );
          writer.Write( asset.text );
          writer.Flush( );

          memStream.Position = 0;

          SMAP map = new SMAP( );
          FS_Serializer serializer = new SM_Serializer( map, memStream );
          serializer.Read( );

          serializer.Close( );
          writer.Close( );
          memStream.Close( );

          var entity = new T( );
          entity.OnDeserialize( map );

          entities.Add( entityID, entity );
          return entity;
        }
      } else if ( loadType == ENTITY_LOAD_TYPE.EXTERNAL ) {
        // ChangeExtension replaces anything after the last dot, so the ID "a.b" is read from
        // "a.xml".
        path = Path.ChangeExtension( path, ".xml" );

        // FileMode.Open throws when the file is missing.
        FileStream fileStream = new FileStream( path, FileMode.Open );
        SMAP map = new SMAP( );
        FS_Serializer serializer = new SM_Serializer( map, fileStream );
        serializer.Read( );

        serializer.Close( );
        fileStream.Close( );

        var entity = new T( );
        entity.OnDeserialize( map );

        entities.Add( entityID, entity );
        return entity;
      } else throw new Exception( string.Format( "Wrong load type \"{0}\"", loadType ) );
    }

    /// <summary>
    /// Only RESOURCES and EXTERNAL are handled; LIBRARY falls through to the exception. IDs already
    /// cached are returned from the cache rather than read again.
    /// </summary>
    public static T[] LoadAll<T> ( ) where T : Entity, new() {
      if ( loadType == ENTITY_LOAD_TYPE.RESOURCES ) {
        TextAsset[] assets = Resources.LoadAll<TextAsset>( EntityManager.GetRootPath<T>( ) );
        T[] entities = new T[assets.Length];

        for ( int i = 0; i < assets.Length; i++ ) {
          string uniqueID = assets[i].name;
          entities[i] = LoadEntity<T>( uniqueID );
        }

        return entities;
      } else if ( loadType == ENTITY_LOAD_TYPE.EXTERNAL ) {
        // Lists only top-level files. Every file name, whatever its extension, is stripped and
        // then loaded as "<name>.xml".
        string[] fileNames = Directory.GetFiles( GetRootPath<T>( ) );
        T[] entities = new T[fileNames.Length];

        for ( int i = 0; i < fileNames.Length; i++ ) {
          string fileName = Path.GetFileNameWithoutExtension( fileNames[i] );
          entities[i] = LoadEntity<T>( fileName );
        }

        return entities;
      } else throw new Exception( string.Format( "Wrong load type '{0}'", loadType ) );
    }

    /// <summary>
    /// Drops only the prototype; instances already made from it stay registered. An unknown ID is
    /// ignored.
    /// </summary>
    public static void UnloadEntity ( string dataID ) {
      if ( entities.ContainsKey( dataID ) ) {
        entities.Remove( dataID );
        return;
      }
    }

    /// <summary>
    /// Empties both registries, but instancesSpawned keeps counting.
    /// </summary>
    public static void Clear ( ) {
      entities.Clear( );
      instances.Clear( );
    }

    /// <summary>
    /// The returned list is a snapshot, so callers may change it without touching the registry; the
    /// entities in it are shared.
    /// </summary>
    public static List<Entity> GetAllInstances ( ) {
      return new List<Entity>( instances.Values );
    }

    public static List<T> GetAllInstance<T> ( ) where T : Entity {
      List<T> instances = new List<T>( );
      // The field has to be named through EntityManager because the local list shadows it.
      var allInstances = new List<Entity>( EntityManager.instances.Values );
      for ( int i = 0; i < allInstances.Count; i++ )
        if ( allInstances[i] is T )
          instances.Add( (T)allInstances[i] );

      return instances;
    }
  }
}
