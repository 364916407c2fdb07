// Stand-in for PowerPoint's slides and shapes (Microsoft.Office.Interop.PowerPoint Slides, Slide,
// Shapes, Shape, ShapeRange, FreeformBuilder, ShapeNodes, Tags and the line, fill, shadow and colour
// formats). Plain state: slides and shapes in lists; a layout brings its placeholders, a freeform
// keeps its nodes, grouping moves shapes into a group shape and back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;
using OfficeStubs;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Slides : StandInCollection<Slide>
    {
        private int lastSlideId = 255;

        /// <summary>Every layout but Blank brings a title placeholder; Title and Text a second one.</summary>
        public Slide Add(int Index, PpSlideLayout Layout)
        {
            var slide = new Slide(this, "Slide" + ++lastSlideId);
            Items.Insert(Index - 1, slide);
            if (Layout != PpSlideLayout.ppLayoutBlank)
                slide.Shapes.AddPlaceholder(true);
            if (Layout == PpSlideLayout.ppLayoutTitle || Layout == PpSlideLayout.ppLayoutText)
                slide.Shapes.AddPlaceholder(false);
            return slide;
        }
    }

    public class Slide
    {
        private readonly Slides slides;
        public string Name;
        public readonly Shapes Shapes = new Shapes();
        public readonly TimeLineClass TimeLine = new TimeLineClass();

        internal Slide(Slides slides, string name)
        {
            this.slides = slides;
            Name = name;
        }

        public int SlideIndex { get { return slides.Items.IndexOf(this) + 1; } }
    }

    public class Shapes : StandInCollection<Shape>
    {
        private int lastShapeId;
        public readonly StandInCollection<Shape> Placeholders = new StandInCollection<Shape>();

        public MsoTriState HasTitle { get { return Title != null ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

        public Shape Title { get { return Placeholders.Items.Find(s => s.isTitle); } }

        internal void Add(Shape shape)
        {
            shape.parent = this;
            shape.Name = shape.Name ?? shape.Type.ToString().Substring(3) + " " + ++lastShapeId;
            Items.Add(shape);
        }

        internal void AddPlaceholder(bool title)
        {
            var shape = new Shape(MsoShapeType.msoPlaceholder) { isTitle = title };
            Add(shape);
            Placeholders.Items.Add(shape);
        }

        public Shape AddTable(int NumRows, int NumColumns)
        {
            var shape = new Shape(MsoShapeType.msoTable) { Table = new TableClass(NumRows, NumColumns) };
            Add(shape);
            return shape;
        }

        public FreeformBuilder BuildFreeform(MsoEditingType EditingType, float X1, float Y1)
        {
            return new FreeformBuilder(this, X1, Y1);
        }

        public ShapeRange Range(string[] Index)
        {
            var range = new ShapeRange();
            range.Items.AddRange(Index.Select(name => Items.First(s => s.Name == name)));
            return range;
        }
    }

    public class Shape
    {
        internal Shapes parent;
        internal bool isTitle;
        internal ShapeRange groupItems;

        public readonly MsoShapeType Type;
        public string Name;
        public float Left, Top, Width, Height;
        public TextFrameClass TextFrame = new TextFrameClass();
        public TableClass Table;
        public readonly ActionSettingsClass ActionSettings = new ActionSettingsClass();
        public readonly AnimationSettingsClass AnimationSettings = new AnimationSettingsClass();
        public readonly LineFormat Line = new LineFormat();
        public readonly FillFormat Fill = new FillFormat();
        public readonly ShadowFormat Shadow = new ShadowFormat();
        public readonly Tags Tags = new Tags();
        public readonly ShapeNodes Nodes = new ShapeNodes();

        internal Shape(MsoShapeType type) { Type = type; }

        public MsoTriState HasTextFrame { get { return TextFrame != null ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

        public MsoTriState HasTable { get { return Table != null ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

        /// <summary>The nodes' x (column 1) and y (column 2), both dimensions counted from 1 as PowerPoint's array.</summary>
        public float[,] Vertices
        {
            get
            {
                var v = (float[,])Array.CreateInstance(typeof(float), new[] { Nodes.Count, 2 }, new[] { 1, 1 });
                for (int i = 1; i <= Nodes.Count; i++)
                {
                    v[i, 1] = Nodes.Points[i - 1].X;
                    v[i, 2] = Nodes.Points[i - 1].Y;
                }
                return v;
            }
        }

        public void Delete()
        {
            parent.Items.Remove(this);
            parent.Placeholders.Items.Remove(this);
        }

        /// <summary>Puts a group's shapes back on the slide in its place.</summary>
        public ShapeRange Ungroup()
        {
            parent.Items.Remove(this);
            foreach (Shape shape in groupItems)
                parent.Add(shape);
            return groupItems;
        }
    }

    public class ShapeRange : StandInCollection<Shape>
    {
        /// <summary>Takes the shapes off the slide into one group shape.</summary>
        public Shape Group()
        {
            var shapes = Items[0].parent;
            var group = new Shape(MsoShapeType.msoGroup) { groupItems = this };
            shapes.Items.RemoveAll(Items.Contains);
            shapes.Add(group);
            return group;
        }
    }

    public class FreeformBuilder
    {
        private readonly Shapes shapes;
        private readonly List<PointF> points = new List<PointF>();

        internal FreeformBuilder(Shapes shapes, float x, float y)
        {
            this.shapes = shapes;
            points.Add(new PointF(x, y));
        }

        /// <summary>Adds the node (X1, Y1): the add-in draws auto-edited segments, where X2..Y3 are unused.</summary>
        public void AddNodes(MsoSegmentType SegmentType, MsoEditingType EditingType, float X1, float Y1, float X2 = 0, float Y2 = 0, float X3 = 0, float Y3 = 0)
        {
            points.Add(new PointF(X1, Y1));
        }

        /// <summary>Puts the freeform on the slide, sized to its nodes.</summary>
        public Shape ConvertToShape()
        {
            var shape = new Shape(MsoShapeType.msoFreeform);
            shape.Nodes.Points.AddRange(points);
            shape.Left = points.Min(p => p.X);
            shape.Top = points.Min(p => p.Y);
            shape.Width = points.Max(p => p.X) - shape.Left;
            shape.Height = points.Max(p => p.Y) - shape.Top;
            shapes.Add(shape);
            return shape;
        }
    }

    public class ShapeNodes
    {
        public readonly List<PointF> Points = new List<PointF>();

        public int Count { get { return Points.Count; } }
    }

    public class Tags
    {
        private readonly Dictionary<string, string> tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Add(string Name, string Value) { tags[Name] = Value; }

        /// <summary>A tag never set reads as "", as in PowerPoint.</summary>
        public string this[string Name]
        {
            get
            {
                string value;
                return tags.TryGetValue(Name, out value) ? value : "";
            }
        }
    }

    /// <summary>RGB as Win32 packs it (0x00BBGGRR).</summary>
    public class ColorFormat
    {
        public int RGB;
    }

    public class LineFormat
    {
        public readonly ColorFormat ForeColor = new ColorFormat();
        public MsoTriState Visible = MsoTriState.msoTrue;
        public float Transparency, Weight = 0.75f;
        public MsoLineDashStyle DashStyle = MsoLineDashStyle.msoLineSolid;
    }

    public class FillFormat
    {
        public MsoTriState Visible = MsoTriState.msoTrue;
    }

    public class ShadowFormat
    {
        public readonly ColorFormat ForeColor = new ColorFormat();
        public MsoTriState Visible, RotateWithShape;
        public float Transparency, Size = 100, Blur, OffsetX, OffsetY;
    }
}
