/*
 * Builds a small document model by hand and prints it as one SVG: a clipped page, a filter tile, a
 * box followed by a line, the same line again elsewhere, and a line of escaped text in a CSS font
 * class. The steps run in a fixed order. The document body is built first and wrapped in the
 * page's clip group. The font rule and the group's defs then go in front of it, and the root
 * element goes round the whole.
 */
using System;
using System.Text;
using App.Symbols;
using App.Symbols.Model;

// The caller's part: build a document model, then put the SVG together from the builders.
Page page = new Page() { ID = "page", ClipType = 1 };
page.Sections.Add(new Page.PageSection() { Mode = Page.PageSection.SectionMode.Include });
page.Sections[0].Rectangles.Add(new Rectangle() { x = 0, y = 0, xmax = 200, ymax = 120 });
// The excluded rectangle overlaps the included one from 150,80 to 200,120, so that area is cut out
// as a hole.
page.Sections.Add(new Page.PageSection() { Mode = Page.PageSection.SectionMode.Exclude });
page.Sections[1].Rectangles.Add(new Rectangle() { x = 150, y = 80, xmax = 250, ymax = 160 });

Document document = new Document() { ID = "doc", ClipPath = page };
document.FirstTile = new Tile() { ID = "1", Bounds = new Rectangle() { x = 10, y = 60, xmax = 90, ymax = 110 } };
document.Painting.PaintingInfo.StrokeAlpha = 255;
document.Painting.PaintingInfo.StrokeThickness = 2;

BoxShape box = new BoxShape()
{
    Location = new Point() { x = 10, y = 10 },
    Bounds = new Rectangle() { x = 10, y = 10, xmax = 110, ymax = 50 },
    CornerWidth = 20,
    CornerHeight = 10,
    Sides = BoxShape.BoxSides.All
};
box.Next = new LineShape()
{
    Location = new Point() { x = 120, y = 10 },
    Start = new Point() { x = 120, y = 10 },
    End = new Point() { x = 180, y = 50 }
};
// Its start and end sit at 0,0 and 60,40 from its Location, as the box's line does, so both share
// a hash and this one is written as a use.
LineShape sameLine = new LineShape()
{
    Location = new Point() { x = 120, y = 60 },
    Start = new Point() { x = 120, y = 60 },
    End = new Point() { x = 180, y = 100 }
};

Tag font = new Tag("f1", "Arial", 16, 0, 1);
TextLine text = new TextLine() { Hash = 3, Text = "Tom & Jerry", Tag = font, Location = new Point() { x = 10, y = 90 } };
text.Coordinates = new int[] { 10, 20, 30, 34, 44, 54, 64, 68, 78, 88, 98 };
text.Style.PaintingInfo.FillAlpha = 255;
text.Style.PaintingInfo.FillBrush.Blue = 160;

document.FirstLine = new TextLine() { Hash = 1, FirstShape = box };
document.FirstLine.Next = new TextLine() { Hash = 2, FirstShape = sameLine, Location = sameLine.Location };
document.FirstLine.Next.Next = text;

string body = SvgWriter.WrapInClipGroup(page, SvgWriter.BuildDocument(document, new TXObteZo.SVGGenerator()));
string content = "<style>" + SvgWriter.BuildCssRule(font) + "</style>" + SvgWriter.BuildGroup(document, new StringBuilder(body));
Console.WriteLine(SvgWriter.WrapSvgRoot(new Rectangle() { xmax = 200, ymax = 120 }, content, true));
