/*
 * Wraps a diagram link so its route can be read, changed and written back. Edge reads the source
 * and target ids from the link's style string, the start side from its geometry string and the
 * route from its path string, then works out which side of the target the last point enters.
 * Connect either rebuilds the route between aligned node centres or trims points lying inside the
 * target, and the Shift methods move an end point by spacing steps. Each change sets a flag, and
 * Commit writes the offsets and start side into the geometry and saves the link only when that
 * flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caching
{
    /// <summary>
    /// Counts uses per side and mode; when built with ignoreOffsets set, Lookup always returns 0
    /// and Advance does nothing.
    /// </summary>
    class ArrowTable
    {
       private readonly bool ignoreOffsets;
       /// <summary>
       /// Indexed by side value minus one and by mode value, so sides must be 1 to 4 and modes 0 to
       /// 2, or indexing throws.
       /// </summary>
       private readonly int[,] offsets = new int[4, 3];

       public ArrowTable(bool ignoreOffsets)
       {
          this.ignoreOffsets = ignoreOffsets;
       }

       public int Lookup(Level side, Mode mode)
       {
          if (this.ignoreOffsets)
          {
             return 0;
          }
          return this.offsets[(int) side - 1, (int) mode];
       }

       public void Advance(Level side, Mode mode)
       {
          if (this.ignoreOffsets)
          {
             return;
          }
          this.offsets[(int) side - 1, (int) mode]++;
       }
    }
   static class SideExtensions
   {
      /// <summary>
      /// Any value other than the four sides falls through to Top.
      /// </summary>
      public static Level Opposite(this Level side)
      {
         switch(side)
         {
            case Level.Top: { return Level.Bottom; }
            case Level.Bottom: { return Level.Top; }
            case Level.Left: { return Level.Right; }
            case Level.Right: { return Level.Left; }
         }
         return Level.Top;
      }

      /// <summary>
      /// Left or right sides compare Y, and top or bottom sides compare X: side Left with from.Y 50
      /// and to.Y 10 gives Positive, and equal values give Negative.
      /// </summary>
      public static Mode ChooseTurn(this Level side, GridPoint from, GridPoint to)
      {
         if(side.IsHorizontal())
         {
            if(from.Y > to.Y)
            {
               return Mode.Positive;
            }

            return Mode.Negative;

         }
         else
         {
            if(from.X > to.X)
            {
               return Mode.Positive;
            }

            return Mode.Negative;
         }       
      }

      public static bool IsVertical(this Level side)
      {
         return side == Level.Top || side == Level.Bottom;
      }

      public static bool IsHorizontal(this Level side)
      {
         return side == Level.Left || side == Level.Right;
      }

   }
   class GridPoint
   {
      private int x;
      private int y;

      public int X
      {
         get { return this.x; }
         set { this.x = value; }
      }

      public int Y
      {
         get { return this.y; }
         set { this.y = value; }
      }

      /// <summary>
      /// "10:20" becomes X 10, Y -20, and ToString reverses the sign; text without a colon leaves
      /// the point at 0,0.
      /// </summary>
      public GridPoint(string s)
      {
         if(!s.Contains(":")) { return; }

         this.X = int.Parse(s.Split(':')[0]);
         this.Y = -int.Parse(s.Split(':')[1]);
      }

      public GridPoint(int x, int y)
      {
         this.X = x;
         this.Y = y;
      }

      public override string ToString()
      {
         return $"{this.X}:{-this.Y}";
      }

      /// <summary>
      /// For a point above or below the centre, X snaps to the centre X; otherwise Y snaps to the
      /// centre Y.
      /// </summary>
      public GridPoint ProjectOnto(NodeBounds bounds)
      {
         if(this.ClassifyDirection(bounds).IsVertical())
         {
            return new GridPoint(bounds.Center.X, this.Y);
         }
         else
         {
            return new GridPoint(this.X, bounds.Center.Y);
         }
      }

      /// <summary>
      /// Compares width*dy with plus and minus height*dx, which matches comparing dy/height with
      /// dx/width against the box diagonals without dividing. Example: with centre (0,0), width 100
      /// and height 50, point (0,-40) gives width*dy = -4000, which is below both values of 0, so
      /// Top; point (60,0) gives 0, which lies between -3000 and 3000, so Right.
      /// </summary>
      public Level ClassifyDirection(NodeBounds bounds)
      {
         int dx = this.X - bounds.Center.X;
         int dy = this.Y - bounds.Center.Y;

         int width = bounds.Width;
         int height = bounds.Height;
         if (width * dy  < height * dx && width * dy < -height * dx)
         {
            return Level.Top;
         }

         if (width * dy > height * dx && width * dy > -height * dx)
         {
            return Level.Bottom;
         }

         if (width * dy < height * dx && width * dy > -height * dx)
         {
            return Level.Right;
         }

         // Points on a diagonal, including the centre itself, fall through to Left.
         return Level.Left;
      }
   }

   class Edge
   {
      private readonly EA.DiagramLink link;
      private string sourceId;
      private string targetId;
      private Level startSide;
      private Level endSide;

      private int startOffsetX;
      private int startOffsetY;
      private int endOffsetX;
      private int endOffsetY;
      private bool changed;

      private readonly List<GridPoint> points = new List<GridPoint>();

      /// <summary>
      /// A link with no path points counts as straight and ends on the side opposite its start; an
      /// unknown target id leaves the end side at its default.
      /// </summary>
      public Edge(EA.DiagramLink link, DiagramLayout layout)
      {
         this.link = link;
         this.ParseStyle();
         this.ParsePath();

         if(this.PointCount == 0)
         {
            this.endSide = this.startSide.Opposite();
         }
         else
         {
            DiagramNode target = layout.GetNode(this.targetId);
            if(target == null) {  return; }
            NodeBounds bounds = target.Geometry;
            this.endSide = this.LastPoint.ClassifyDirection(bounds);

         }
      }

      public string SourceId
      {
         get { return this.sourceId; }
         private set { this.sourceId = value; }
      }

      public string TargetId
      {
         get { return this.targetId; }
         private set { this.targetId = value; }
      }

      public Level StartSide
      {
         get { return this.startSide; }
         set { this.startSide = value; }
      }

      public Level EndSide
      {
         get { return this.endSide; }
         set { this.endSide = value; }
      }

      public int PointCount => this.points.Count();

      public GridPoint FirstPoint
      {
         get { return this.points[0]; }
         set { this.points[0] = value; this.WritePath(); }
      }

      public GridPoint LastPoint
      {
         get { return this.points[this.points.Count - 1]; }
         set { this.points[this.points.Count - 1] = value; this.WritePath(); }
      }

      /// <summary>
      /// SOID and EOID in the style string give the end ids; the first EDGE entry in the geometry
      /// string gives the start side, and later EDGE entries are ignored.
      /// </summary>
      private void ParseStyle()
      {
         foreach (string entry in this.link.Style.Split(';'))
         {
            if (!entry.Contains("=")) { continue; }

            var pair = entry.Split('=');
            if (pair[0] == "SOID")
            {
               this.sourceId = pair[1];
            }
            else if (pair[0] == "EOID")
            {
               this.targetId = pair[1];
            }
         }

         foreach (string entry in this.link.Geometry.Split(';'))
         {
            if (!entry.Contains("=")) { continue; }

            var pair = entry.Split('=');
            if (pair[0] != "EDGE") { continue; }
            
            this.startSide = (Level) int.Parse(pair[1]);
            return;
         }
      }
      private void ParsePath()
      {
         this.points.Clear();
         foreach (string entry in this.link.Path.Split(';'))
         {
            if (entry.Trim().Length == 0) { continue; }
            this.points.Add(new GridPoint(entry.Trim()));

         }
      }

      /// <summary>
      /// Points (10,-20) and (30,-40) give "10:20;30:40;"; the changed flag is set even when the
      /// text comes out the same.
      /// </summary>
      private void WritePath()
      {
         this.changed = true;

         string path = "";
         for (int i = 0; i < this.points.Count; i++)
         {
            path += $"{this.points[i]};";
         }

         if (this.link.Path == path)
         {
            return;
         }

         this.link.Path = path;
      }

      /// <summary>
      /// Returns 1 and changes nothing when the centres share X and a two-point route starts Left
      /// or Right, or share Y and it starts Top or Bottom. Returns 0 after turning the start side
      /// toward the target and rebuilding the route. Otherwise it trims the route and returns minus
      /// the centre distance on the chosen side's axis: side Top from (0,0) to (30,80) gives -80.
      /// </summary>
      public int Connect(DiagramNode source, DiagramNode target, bool adjustNodes)
      {
         GridPoint from = source.Center;
         GridPoint to = target.Center;
         if (from.X == to.X)
         {
            if (this.PointCount == 2 && this.startSide.IsHorizontal())
            {
               return 1;
            }
            if (from.Y > to.Y)
            {
               this.startSide = Level.Top;
            }
            else
            {
               this.startSide = Level.Bottom;
            }
            this.endSide = this.startSide.Opposite();

            this.ResetPath(source, target);

            if (adjustNodes)
            {
               this.AdjustNodes(source, target);
            }

            return 0;
         }


         if (from.Y == to.Y)
         {
            if (this.PointCount == 2 && this.startSide.IsVertical())
            {
               return 1;
            }
            if (from.X > to.X)
            {
               this.startSide = Level.Left;
            }
            else
            {
               this.startSide = Level.Right;
            }

            this.endSide = this.startSide.Opposite();

            this.ResetPath(source, target);

            if (adjustNodes)
            {
               this.AdjustNodes(source, target);
            }

            return 0;
         }

         this.TrimInside(target.Geometry);
         Level side;
         if (adjustNodes)
         {
            side = this.startSide;
         }
         else
         {
            side = this.endSide;
         }

         switch (side)
         {
            case Level.Top:
            case Level.Bottom:
               return -Math.Abs(from.Y - to.Y);

            case Level.Left:
            case Level.Right:
               return -Math.Abs(from.X - to.X);
         }

         return 0;
      }

      /// <summary>
      /// Leaves the route empty unless both nodes are fixed; in that case the route is a single
      /// point on the target's end side.
      /// </summary>
      private void ResetPath(DiagramNode source, DiagramNode target)
      {
         this.points.Clear();
         if (source.IsFixed() && target.IsFixed())
         {
            GridPoint endPoint = target.Geometry.GetEdgePoint(this.endSide);
            this.points.Add(endPoint);
         }

         this.WritePath();
      }

      /// <summary>
      /// The source gets the turn of its start side; the target gets the opposite of the turn its
      /// end side gives.
      /// </summary>
      private void AdjustNodes(DiagramNode source, DiagramNode target)
      {
         GridPoint from = source.Center;
         GridPoint to = target.Center;

         Mode turn = this.startSide.ChooseTurn(from, to);
         source.ResolveOffset(this.startSide, turn);

         turn = DirectionExtensions.Opposite(this.endSide.ChooseTurn(from, to));
         target.ResolveOffset(this.endSide, turn);
      }

      /// <summary>
      /// A top or bottom start side moves the first point in X, and a left or right side moves it
      /// in Y, by steps times the StyleRules spacing times the sign of mode. Assigning FirstPoint
      /// then rewrites the path. The route needs at least one point.
      /// </summary>
      public void ShiftFirstEnd(Mode mode, int steps)
      {
         if (this.startSide.IsVertical())
         {
            this.startOffsetX = steps * StyleRules.DefaultSpacingX * DirectionExtensions.Sign(mode);
         }
         else
         {
            this.startOffsetY = steps * StyleRules.DefaultSpacingY * DirectionExtensions.Sign(mode);
         }

         GridPoint point = this.FirstPoint;
         point.X += this.startOffsetX;
         point.Y += this.startOffsetY;
         this.FirstPoint = point;
         this.changed = true;
      }

      /// <summary>
      /// Mirrors ShiftFirstEnd for the last point, using the end side and end offsets.
      /// </summary>
      public void ShiftLastEnd(Mode mode, int steps)
      {
         if (this.endSide.IsVertical())
         {
            this.endOffsetX = steps * StyleRules.DefaultSpacingX * DirectionExtensions.Sign(mode);
         }
         else
         {
            this.endOffsetY = steps * StyleRules.DefaultSpacingY * DirectionExtensions.Sign(mode);
         }

         GridPoint point = this.LastPoint;
         point.X += this.endOffsetX;
         point.Y += this.endOffsetY;
         this.LastPoint = point;
         this.changed = true;
      }


      /// <summary>
      /// Drops trailing points that lie inside the bounds and stops at the first point outside;
      /// only the flag is set here, and the path text is not rewritten.
      /// </summary>
      private void TrimInside(NodeBounds bounds)
      {
         if (this.PointCount == 0) { return; }
         while (this.PointCount > 0)
         {
            GridPoint last = this.points[this.PointCount - 1];
            if (!bounds.Contains(last))
            {
               return;
            }

            this.points.RemoveAt(this.PointCount - 1);
            this.changed = true;
         }
      }

      /// <summary>
      /// Geometry is rebuilt before Update so the saved link carries it; an unchanged edge is not
      /// written.
      /// </summary>
      public void Commit()
      {
         if (!this.changed) { return; }
         this.UpdateGeometry();
         this.link.Update();
      }

      /// <summary>
      /// Offsets and EDGE go first, and other non-empty entries keep their order.
      /// "SX=0;FOO=1;EDGE=2;" with a start X offset of 5, other offsets 0 and start side 3 becomes
      /// "SX=5;SY=0;EX=0;EY=0;EDGE=3;FOO=1;".
      /// </summary>
      private void UpdateGeometry()
      {
         List<string> entries = new List<string>(this.link.Geometry.Split(';'));
         string geometry = this.FormatOffsets();

         foreach (string entry in entries)
         {
            if(entry == "") { continue; }
            if (entry.StartsWith("SX=")) { continue; }
            if (entry.StartsWith("SY=")) { continue; }
            if (entry.StartsWith("EX=")) { continue; }
            if (entry.StartsWith("EY=")) { continue; }
            if (entry.StartsWith("EDGE=")) { continue; }
            geometry += $"{entry};";
         }
         this.link.Geometry = geometry;
      }

      private string FormatOffsets()
      {
         return $"SX={this.startOffsetX};SY={this.startOffsetY};EX={this.endOffsetX};EY={this.endOffsetY};EDGE={(int)this.startSide};";
      }
    }

}
