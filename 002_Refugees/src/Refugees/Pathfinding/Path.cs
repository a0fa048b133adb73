using UnityEngine;
using System.Collections.Generic;

namespace Refugees.Pathfinding {
  // Construct a Path using a series of Tiles.
  // Tiles should be walkable and their indices should follow a path in the TileMap.
  public struct Path {
    /// <summary>
    /// Path is a struct, so copies share this list and changes through one show in all. A default
    /// Path leaves it null, so unchecked members need it set by a constructor, AddPoint, Reset or
    /// Points.
    /// </summary>
    private List<Tile> points;
    public int Count { get { if(points == null) return 0;  return points.Count; } }

    /// <summary>
    /// Every copy of Empty shares this one list.
    /// </summary>
    private static Path empty = new Path(new Tile[0]);
    public static Path Empty { get { return empty; } }

    /// <summary>
    /// Makes a separate list. path must hold a list, or the List constructor throws.
    /// </summary>
    public Path(Path path) {
      points = new List<Tile>(path.points);
    } 
    public Path(Tile[] points) {
      this.points = new List<Tile>(points);
    }

    // Get tile at index.
    public Tile this[int index] {
      get { return points[index]; }
    }

    // Get array of all Tiles within the Path.
    public Tile[] Points {
      get {
        if(points == null) points = new List<Tile>();
        return points.ToArray(); 
      }
    }

    // Add tile to the end of the path.
    public void AddPoint(Tile point) {
      if(points == null) points = new List<Tile>();
      points.Add(point);
    }
    // Add tile at a specific index.
    public void AddAtIndex(Tile tile, int index) {
      points.Insert(index, tile);
    }
    // Remove first occurence of tile from the path.
    public void RemovePoint(Tile point) {
      points.Remove(point);
    }
    // Remove tile at a specific index.
    public void RemovePointAt(int index) {
      points.RemoveAt(index);
    }
    // Remove a range of tiles in the path.
    public void RemoveRange(int start, int count) {
      // Each removal shifts later tiles down, so the same index is removed count times. For
      // example, start 2 and count 3 removes original indices 2, 3 and 4.
      for(int i = 0; i < count; i++) {
        RemovePointAt(start);
      }
    }

    // Get last point in the path, or null if it has no points.
    public Tile GetLastPoint() {
      if(points == null) return null;
      if(points.Count == 0) return null;
      return points[points.Count - 1];
    }
    // Add up total walk cost of each point in the path. This value is not stored, and is re-calculated.
    public int GetTotalWalkCost() {
      int cost = 0;
      foreach(Tile point in points) {
        cost += point.GetWalkCost();
      }
      return cost;
    }
    // Reverse the order of the points.
    public void Reverse() {
      if(points != null) points.Reverse();
    }
    // Reset path points.
    public void Reset() {
      points = new List<Tile>();
    }
    // Check if path contains a specific tile, and store the index of that tile in index.
    public bool Contains(Tile tile, out int index) {
      index = -1;
      for(int i = 0; i < Count; i++) {
        if(this[i] == tile) {
          index = i;
          return true;
        }
      }
      return false;
    }
    // Returns true if Path contains tile at location.
    public bool ContainsLocation(int x, int y) {
      for(int i = 0; i < Count; i++) {
        if(this[i].location.x == x && this[i].location.y == y) return true;
      }
      return false;
    }

    public override bool Equals (object obj) {
      return base.Equals (obj);
    }
    public override int GetHashCode () {
      return base.GetHashCode ();
    }
    public override string ToString () {
      return base.ToString();
    }

    /// <summary>
    /// Compares list references, not tiles. Separately built paths with equal tiles are unequal,
    /// while copies of one Path are equal.
    /// </summary>
    public static bool operator ==(Path p1, Path p2) {
      return p1.points == p2.points;
    }
    public static bool operator !=(Path p1, Path p2) {
      return p1.points != p2.points;
    }
    // Add two paths together into a new Path.
    public static Path operator +(Path p1, Path p2) {
      // The list stays null if both inputs have no points, so the result converts to false.
      Path newPath = new Path();
      if(p1.points != null) {
        for(int i = 0; i < p1.Count; i++) {
          newPath.AddPoint(p1[i]);
        }
      }
      if(p2.points != null) {
        for(int i = 0; i < p2.Count; i++) {
          newPath.AddPoint(p2[i]);
        }
      }
      return newPath;
    }
    // If this Path has no points or is the Empty path, return false, else return true.
    public static implicit operator bool(Path path) {
      // Only a null list or Empty's own list gives false. A path emptied by Reset or removals
      // gives true.
      return path.points != null && path != Empty;
    }
  }
}
