/*
 * Records pen input drawn on a custom ink canvas and lets the user export it as a CSV of points or
 * as a PNG image. The FilterPlugin stylus plug-in, attached to the canvas, adds one PenData per
 * stylus point from each down, move and up packet to a list, locking on the plug-in while doing
 * so. The save handler reads that list under the same lock, orders it by time and writes rows
 * relative to the first recorded time. The clear handler empties both the canvas strokes and the
 * recorded list, so later exports start fresh.
 */
using System;
using System.IO;
using Microsoft.Win32;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Linq;
using System.Text;
using System.Globalization;
using SigGet_V2.Models;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using Point = System.Windows.Point;

namespace SigGet_V2
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Closing += OnWindowClosing;
        }

        /// <summary>
        /// Leaves e.Cancel untouched, so the window always closes.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            // The filter has two entries, and FilterIndex is 1-based: 1 selects CSV and 2 selects
            // PNG.
            string filterSetting = "CSV file (*.csv)|*.csv| PNG File (*.png)|*.png";

            saveDialog.Filter = filterSetting;
            // A cancelled dialog returns false, so nothing is written.
            if ((bool) saveDialog.ShowDialog(this))
            {
                try
                {
                    // The branch follows the type picked in the dialog, not the extension typed in
                    // the file name.
                    if (saveDialog.FilterIndex == 1)
                    {


                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.AppendLine("X,Y,Pressure,Time");

                        // Stays 0 when nothing was recorded; the file then holds only the header
                        // row.
                        var firsttime = 0;
                        var firstdata = InkCanvas.filter.penDatas.FirstOrDefault();
                        if (firstdata!=null)
                        {
                            // Times are written relative to the first point; the stored times
                            // stay as recorded, so a later export re-bases them the same way.
                            firsttime = firstdata.m_pkTime;
                        }
                       
                        // Sorting by time alone keeps points that share one timestamp (every point
                        // from one stylus packet carries the same Timestamp) in drawing order,
                        // since orderby is stable. The lock keeps the plug-in from adding meanwhile.
                        List<PenData> sortqery;
                        lock (InkCanvas.filter) sortqery = (from x in InkCanvas.filter.penDatas orderby x.m_pkTime select x).ToList();
                        foreach (PenData penData in sortqery)
                        {
                            // InvariantCulture keeps '.' as the decimal mark, so the comma
                            // separator stays unambiguous in any locale. Example: X 12.5, Y 30,
                            // pressure 0.5, time 1016 with a first time of 1000 gives
                            // "12.5,30,0.5,16".
                            var txt = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", penData.m_pkX, penData.m_pkY, penData.m_pressure,
                                penData.m_pkTime - firsttime);
                            stringBuilder.AppendLine(txt);
                        }
                        // Path.Combine returns the second path unchanged when it is rooted, so the
                        // dialog's full path is used as is.
                        File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, saveDialog.FileName),
                            stringBuilder.ToString());
                    }
                    else if (saveDialog.FilterIndex == 2)
                    {


                        // The bitmap size comes from the bounds of what the canvas and its
                        // children draw, truncated to whole pixels.
                        Rect bounds = VisualTreeHelper.GetDescendantBounds(InkCanvas);
                        // At 96 dpi one device-independent unit maps to one pixel.
                        double dpi = 96d;

                        RenderTargetBitmap rtb =
                            new RenderTargetBitmap((int) bounds.Width, (int) bounds.Height, dpi, dpi,
                                PixelFormats.Default);

                        DrawingVisual dv = new DrawingVisual();
                        using (DrawingContext dc = dv.RenderOpen())
                        {
                            // Painting the canvas through a VisualBrush into a rectangle at the
                            // origin puts the content's top-left at the bitmap's top-left, even
                            // when the content does not start at the canvas origin.
                            VisualBrush vb = new VisualBrush(InkCanvas);
                            dc.DrawRectangle(vb, null, new Rect(new Point(), bounds.Size));
                        }

                        rtb.Render(dv);
                        //endcode as PNG
                        BitmapEncoder pngEncoder = new PngBitmapEncoder();
                        // A single frame holds the whole rendered canvas.
                        pngEncoder.Frames.Add(BitmapFrame.Create(rtb));

                        try
                        {
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            pngEncoder.Save(ms);
                            ms.Close();
                            // MemoryStream.ToArray still returns the written bytes after Close.
                            File.WriteAllBytes(saveDialog.FileName, ms.ToArray());
                        }
                        catch (Exception ex)
                        {
                            // This inner handler shows the full exception text; failures elsewhere
                            // in saving reach the outer handler, which shows only the message.
                            MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Title);
                }
            }

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            InkCanvas.Strokes.Clear();
            // Replacing the list as well as clearing strokes keeps earlier points out of the next
            // CSV export.
            InkCanvas.filter.penDatas=new List<PenData>();
        }
    }
}

namespace SigGet_V2.Models
{
    public class CustomInkCanvas : System.Windows.Controls.InkCanvas
    {

        public FilterPlugin filter=new FilterPlugin();

        public CustomInkCanvas()
        {
            // Registering the plug-in makes WPF pass every stylus packet over this canvas to its
            // overrides.
            this.StylusPlugIns.Add(filter);
        }
    }

    /// <summary>
    /// One recorded stylus point: position in canvas units, PressureFactor in the range 0 to 1, and
    /// the packet's Timestamp in milliseconds.
    /// </summary>
    public class PenData
    {
        public double m_pkX;
        public double m_pkY;
        public float m_pressure;
        public int m_pkTime;
    }

    public class FilterPlugin : StylusPlugIn
    {
        /// <summary>
        /// Shared between the stylus callbacks and the export, both of which lock on this plug-in
        /// instance.
        /// </summary>
        public List<PenData> penDatas=new List<PenData>(); 
        /// <summary>
        /// Every point in one packet receives that packet's single Timestamp.
        /// </summary>
        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            base.OnStylusDown(rawStylusInput);
            var stylusPointCollection = rawStylusInput.GetStylusPoints();
            for (int i = 0; i < stylusPointCollection.Count; i++)
            {
                PenData penData=new PenData();
                penData.m_pkTime = rawStylusInput.Timestamp;
                penData.m_pkX = stylusPointCollection[i].X;
                penData.m_pkY = stylusPointCollection[i].Y;
                penData.m_pressure = stylusPointCollection[i].PressureFactor;

                lock (this) penDatas.Add(penData);
            }
        }

        /// <summary>
        /// Records move packets the same way as down packets.
        /// </summary>
        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            base.OnStylusDown(rawStylusInput);
            var stylusPointCollection = rawStylusInput.GetStylusPoints();
            for (int i = 0; i < stylusPointCollection.Count; i++)
            {
                PenData penData = new PenData();
                penData.m_pkTime = rawStylusInput.Timestamp;
                penData.m_pkX = stylusPointCollection[i].X;
                penData.m_pkY = stylusPointCollection[i].Y;
                penData.m_pressure = stylusPointCollection[i].PressureFactor;

                lock (this) penDatas.Add(penData);
            }
        }

        /// <summary>
        /// Records the points carried by the lift-off packet as well.
        /// </summary>
        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            base.OnStylusDown(rawStylusInput);
            var stylusPointCollection = rawStylusInput.GetStylusPoints();
            for (int i = 0; i < stylusPointCollection.Count; i++)
            {
                PenData penData = new PenData();
                penData.m_pkTime = rawStylusInput.Timestamp;
                penData.m_pkX = stylusPointCollection[i].X;
                penData.m_pkY = stylusPointCollection[i].Y;
                penData.m_pressure = stylusPointCollection[i].PressureFactor;

                lock (this) penDatas.Add(penData);
            }
        }

        /// <summary>
        /// Clamps each point into the square from 50 to 250 on both axes; for example, (30, 300)
        /// becomes (50, 250).
        /// </summary>
        private void Filter(RawStylusInput rawStylusInput)
        {
            var stylusPointCollection = rawStylusInput.GetStylusPoints();
            for (int i = 0; i < stylusPointCollection.Count; i++)
            {
                StylusPoint point = stylusPointCollection[i];
                if (point.X < 50) point.X = 50;
                if (point.X > 250) point.X = 250;
                if (point.Y < 50) point.Y = 50;
                if (point.Y > 250) point.Y = 250;
                // StylusPoint is a struct, so the changed copy must be written back into the
                // collection.
                stylusPointCollection[i] = point;
            }
            // The changed points take effect only once the collection is handed back through
            // SetStylusPoints.
            rawStylusInput.SetStylusPoints(stylusPointCollection);
        }
    }
}
