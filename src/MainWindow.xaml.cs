/*
 * Converts a picked PowerPoint, Word or Excel file to XPS through OfficeToXps, lays out each page
 * as a ContentPanel in itemsControl, and lets the user draw on PictureInkCanvas. The static
 * IsWritingMode flag splits the mouse between the ink tools and drag-panning of ScrollViewer; the
 * Preview mouse overrides return at once while it is true. Each stroke added or removed is wrapped
 * in a StrokesAddedOrRemovedCI and queued on _cmdStack, which both the Undo/Redo commands and the
 * buttons drive. Zooming rebuilds the pages from the stored .xps path, and snapshots render the
 * canvas to a bitmap in a folder for the day.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Windows.Xps.Packaging;
using Microsoft.Win32;
using OfficeDocs.UserControls;

namespace OfficeDocs
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True while the pen, eraser, color or size tools are in use, and false after panning is
        /// chosen. Being static, it is shared by every MainWindow instance.
        /// </summary>
        static bool IsWritingMode = false;

        /// <summary>
        /// A single DrawingAttributes object that SetupDrawingPen changes and assigns to the canvas
        /// again each time a pen setting changes.
        /// </summary>
        DrawingAttributes inkSurfaceAttributes;
        Color currentStrokeColor = Colors.Black;
        int currentStrokeSize = 10;
        /// <summary>
        /// Output path of the current conversion (the source path plus ".xps", unless ConvertToXps
        /// changes it). It is empty until a file has been picked, and deletion, zoom and
        /// InkSave_Click all read it.
        /// </summary>
        private string xpsFilePath = string.Empty;

        /// <summary>
        /// The size last applied to every page panel. Zoom changes width and height by the same
        /// 100, so 800x600 becomes 900x700.
        /// </summary>
        int CurrentWidth = 800;
        int CurrentHeight = 600;
        /// <summary>
        /// Built over PictureInkCanvas.Strokes in OnInitialized, so it is null before that runs.
        /// </summary>
        CommandStack _cmdStack;	    //命令集
        /// <summary>
        /// Passed to each StrokesAddedOrRemovedCI. It only changes on a mouse-up in writing mode,
        /// so all stroke changes made during one press carry the same value.
        /// </summary>
        int _editingOperationCount;	//用户编辑过的次数

        /// <summary>
        /// Mouse position in window coordinates at mouse-down. Panning moves the view by the
        /// distance from this point.
        /// </summary>
        Point scrollStartPoint;
        /// <summary>
        /// Scroll offsets at mouse-down. Each move scrolls relative to these values, not to the
        /// previous move.
        /// </summary>
        Point scrollStartOffset;

        /// <summary>
        /// Runs when initialization ends, which for this XAML-loaded window happens inside
        /// InitializeComponent. That means _cmdStack exists before the constructor hooks
        /// StrokesChanged.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _cmdStack = new CommandStack(this.PictureInkCanvas.Strokes);
        }

        public MainWindow()
        {
            InitializeComponent();

            // Starts with default attributes. The canvas only receives this object once a color or
            // size button calls SetupDrawingPen.
            inkSurfaceAttributes = new DrawingAttributes();

            //撤消命令
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, OnExecutedCommands, OnCanExecutedCommands));
            //重做命令
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, OnExecutedCommands, OnCanExecutedCommands));
            //InkCanvas的Strokes属性上绑定强化事件
            this.PictureInkCanvas.Strokes.StrokesChanged += new StrokeCollectionChangedEventHandler(Strokes_StrokesChanged);
            // Mouse-up advances the operation counter that is stamped on undo commands.
            this.PictureInkCanvas.MouseUp += new MouseButtonEventHandler(PictureInkCanvas_MouseUp);

            //是否存在课件目录
            if (!Directory.Exists(@"C:\iWiiBoardConfig\Snapshots"))
            {
                Directory.CreateDirectory(@"C:\iWiiBoardConfig\Snapshots");
            }
            //当天批注捕获目录
            // ToLongDateString follows the current culture, so the folder name changes with
            // regional settings; InkSave_Click builds the same name, and inkSave makes the folder
            // again when the app has run past midnight.
            string date = DateTime.Now.ToLongDateString();
            if (!Directory.Exists(@"C:\iWiiBoardConfig\Snapshots\" + date))
            {
                Directory.CreateDirectory(@"C:\iWiiBoardConfig\Snapshots\" + date);
            }

            CheckFileExit();
        }

        /// <summary>
        /// Requests application shutdown when no iWiiBoard.exe is found in the application's base
        /// directory.
        /// </summary>
        private void CheckFileExit()
        {
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\iWiiBoard.exe"))
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        #region Button_Click (Open Office Document)

        /// <summary>
        /// Runs the conversion synchronously on the UI thread; the PleaseWait window stays up until
        /// ConvertToXps returns.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.CheckFileExists = true;
            fd.Filter = "PowerPoint Format (*.ppt,*.pptx)|*.ppt;*.pptx|Word Format (*.doc,*.docx)|*.doc;*.docx|Excel Format (*.xls,*.xlsx)|*.xls;*.xlsx";
            if (fd.ShowDialog(this).GetValueOrDefault())
            {
                // Removes the previous conversion output once a new file is picked, so only one
                // generated .xps is kept at a time; a cancelled dialog keeps the shown pages' .xps.
                this.deleteXPSFile();
                string filePath = fd.FileName;
                // xpsFilePath is passed by ref, so ConvertToXps may replace it. Display and later
                // deletion use whatever path it leaves.
                this.xpsFilePath = fd.FileName + ".xps";
                PleaseWait win = new PleaseWait();
                win.Owner = this;
                win.Show();
                OfficeToXpsConversionResult result = OfficeToXps.ConvertToXps(filePath, ref xpsFilePath);
                win.Close();
                switch (result.Result)
                {
                    case ConversionResult.OK:
                        ConvertAndDisplay(xpsFilePath, 800, 600);
                        break;
                    case ConversionResult.InvalidFilePath:
                        break;
                    case ConversionResult.UnexpectedError:
                        break;
                    case ConversionResult.ErrorUnableToInitializeOfficeApp:
                        break;
                    case ConversionResult.ErrorUnableToOpenOfficeFile:
                        break;
                    case ConversionResult.ErrorUnableToAccessOfficeInterop:
                        break;
                    case ConversionResult.ErrorUnableToExportToXps:
                        break;
                }
                if (result.Result != ConversionResult.OK)
                {
                    // The previous pages' .xps is deleted already, so they go too.
                    itemsControl.Items.Clear();
                    MessageBox.Show(this, "文件转换失败：" + result.Result, "OfficeDocs");
                }
            }
        }
        /// <summary>
        /// Deletes the current .xps only if the path is set and the file exists. Any exception,
        /// such as the file still being open, is swallowed so closing or picking a new file goes
        /// on. The path itself is kept.
        /// </summary>
        private void deleteXPSFile()
        {
            if (!string.IsNullOrEmpty(this.xpsFilePath))
            {
                try
                {
                    if (File.Exists(xpsFilePath))
                        File.Delete(xpsFilePath);
                }
                catch { }

            }

        }

        /// <summary>
        /// Rebuilds every page panel at the given size; used for both the first load and each zoom
        /// step, so ink is not rescaled with the pages. Without an .xps (none opened, or its
        /// conversion failed) it leaves the pages as they are.
        /// </summary>
        private void ConvertAndDisplay(string xpsPath, int iWidth, int iHeight)
        {
            if (!File.Exists(xpsPath)) return;
            itemsControl.Items.Clear();

            // Opened read-only and disposed after the last page has been added.
            using (XpsDocument xpsDoc = new XpsDocument(xpsPath, System.IO.FileAccess.Read))
            {
                FixedDocumentSequence fixedDocSeq = xpsDoc.GetFixedDocumentSequence();
                DocumentPaginator docPaginator = fixedDocSeq.DocumentPaginator;
                for (int pageNumber = 0; pageNumber < docPaginator.PageCount; pageNumber++)
                {
                    Visual vs = docPaginator.GetPage(pageNumber).Visual;
                    ContentPanel ccp = new ContentPanel(vs);
                    ccp.Width = iWidth;
                    ccp.Height = iHeight;
                    // These are set inside the loop, so a document with no pages leaves
                    // CurrentWidth and CurrentHeight unchanged and zoom keeps stepping from the
                    // old size.
                    this.CurrentWidth = iWidth;
                    this.CurrentHeight = iHeight;
                    this.itemsControl.Items.Add(CreateStackPanel(ccp));
                }
            }
        }
        #endregion

        #region Stroke Settings 钢笔墨迹设置

        /// <summary>
        /// Takes the color from the clicked button's SolidColorBrush background and keeps the
        /// current size. The buttons must be named Color1 to Color9 for the index and the FindName
        /// lookups to work.
        /// </summary>
        private void StrokeColorChange(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            ToggleButton currentButton = sender as ToggleButton;
            Color strokeColor = ((currentButton.Background) as SolidColorBrush).Color;
            SetupDrawingPen(currentStrokeSize, strokeColor);
            // Substring(5) drops the "Color" prefix, so "Color3" gives "3": button 3 stays checked
            // and the other eight are unchecked.
            string _index = currentButton.Name.Substring(5);
            for (int i = 1; i <= 9; i++)
            {
                if (_index != i.ToString())
                {
                    ToggleButton tbtn = (ToggleButton)ToolbarGrid.FindName("Color" + i);
                    tbtn.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Stores both size and color so that each button handler can change one and reuse the
        /// other, then pushes the shared attributes object to the canvas.
        /// </summary>
        private void SetupDrawingPen(int strokeSize, Color strokeColor)
        {
            currentStrokeSize = strokeSize;
            currentStrokeColor = strokeColor;

            //设置墨迹颜色、宽度和高度
            inkSurfaceAttributes.Color = strokeColor;
            // Equal height and width give a circular tip strokeSize units across, with the default
            // ellipse stylus tip.
            inkSurfaceAttributes.Height = strokeSize;
            inkSurfaceAttributes.Width = strokeSize;
            //优化字体(线条更顺滑)
            inkSurfaceAttributes.FitToCurve = true;
            //设置设置墨迹属性
            PictureInkCanvas.DefaultDrawingAttributes = inkSurfaceAttributes;
        }

        /// <summary>
        /// Switches to ink mode and re-enables the color and size sub-tools that the eraser and
        /// panning dim.
        /// </summary>
        private void PenChecked(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            EraserButton.IsChecked = false;
            PenSubTools.Opacity = 1;
            PenSubTools.IsEnabled = true;
            PictureInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
        }

        private void EraserChecked(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            PenButton.IsChecked = false;
            PenSubTools.Opacity = .3;
            PenSubTools.IsEnabled = false;
            PictureInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            // Erasing by point replaces each touched stroke with its remaining pieces. That raises
            // StrokesChanged with both added and removed strokes, so every erase is queued for
            // undo.
            PictureInkCanvas.EraserShape = new EllipseStylusShape(40, 40);
        }

        private void ChangeStrokeSize(object sender, RoutedEventArgs e)
        {
            IsWritingMode = true;
            // The size comes from the button's Content; Content "5" gives a 5-unit pen.
            // Convert.ToInt32 throws if the content is not numeric.
            int size = Convert.ToInt32(((ToggleButton)sender).Content);
            SetupDrawingPen(size, currentStrokeColor);
            // Substring(4) drops "Size", so the buttons must be named Size1 to Size9.
            string _index = (((ToggleButton)sender).Name).Substring(4);
            for (int i = 1; i <= 9; i++)
            {
                if (_index != i.ToString())
                {
                    ToggleButton tbtn = (ToggleButton)ToolbarGrid.FindName("Size" + i);
                    tbtn.IsChecked = false;
                }
            }
        }

        #endregion

        #region Close

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the generated .xps before the window closes so it is not left on disk.
            this.deleteXPSFile();
            this.Close();
            System.Windows.Application.Current.Shutdown();
        }

        #endregion

        #region 漫游(Panning Event)

        /// <summary>
        /// Turns off writing mode so the Preview mouse overrides start drag-panning. Setting the
        /// canvas to None means drags draw nothing.
        /// </summary>
        private void btPanning_Click(object sender, RoutedEventArgs e)
        {
            IsWritingMode = false;
            PenButton.IsChecked = false;
            EraserButton.IsChecked = false;
            PenSubTools.Opacity = .3;
            PenSubTools.IsEnabled = false;
            PictureInkCanvas.EditingMode = InkCanvasEditingMode.None;
        }

        #endregion

        #region Create Stack Panel

        /// <summary>
        /// Wraps a page panel in a centered horizontal stack inside a vertical one, followed by an
        /// empty Rectangle 15 units high that spaces the pages apart.
        /// </summary>
        private StackPanel CreateStackPanel(ContentPanel ccp)
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;
            panel.HorizontalAlignment = HorizontalAlignment.Center;
            panel.VerticalAlignment = VerticalAlignment.Top;

            StackPanel content = new StackPanel();
            content.Orientation = Orientation.Horizontal;
            content.HorizontalAlignment = HorizontalAlignment.Center;
            content.VerticalAlignment = VerticalAlignment.Top;
            content.Children.Add(ccp);
            panel.Children.Add(content);

            Rectangle rc = new Rectangle();
            rc.Height = 15;
            panel.Children.Add(rc);

            return panel;
        }

        #endregion

        #region Canvas Event

        /// <summary>
        /// Starts a pan only when the pointer is over ScrollViewer. Capturing the mouse to the
        /// window keeps move and up events arriving even after the pointer leaves the viewer.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (IsWritingMode) return;
            if (ScrollViewer.IsMouseOver)
            {
                scrollStartPoint = e.GetPosition(this);
                scrollStartOffset.X = ScrollViewer.HorizontalOffset;
                scrollStartOffset.Y = ScrollViewer.VerticalOffset;
                // Shows the ScrollAll cursor only when the content exceeds the viewport on either
                // axis. Otherwise the mouse is still captured but there is nothing to scroll.
                if (ScrollViewer.ExtentWidth > ScrollViewer.ViewportWidth ||
                     ScrollViewer.ExtentHeight > ScrollViewer.ViewportHeight)
                    this.Cursor = Cursors.ScrollAll;
                else
                    this.Cursor = Cursors.Arrow;
                this.CaptureMouse();
            }
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsWritingMode) return;
            if (this.IsMouseCaptured)
            {
                Point currentPoint = e.GetPosition(this);
                // Both branches reduce to start minus current. Dragging right by 50 gives delta.X
                // = -50, so the offset drops by 50 and the content follows the pointer.
                Point delta = new Point((currentPoint.X > this.scrollStartPoint.X) ? -(currentPoint.X - this.scrollStartPoint.X) : (this.scrollStartPoint.X - currentPoint.X),
                    (currentPoint.Y > this.scrollStartPoint.Y) ? -(currentPoint.Y - this.scrollStartPoint.Y) : (this.scrollStartPoint.Y - currentPoint.Y));
                // ScrollViewer keeps offsets within its scrollable range, so dragging past an edge
                // simply stops there.
                this.ScrollViewer.ScrollToHorizontalOffset(this.scrollStartOffset.X + delta.X);
                this.ScrollViewer.ScrollToVerticalOffset(this.scrollStartOffset.Y + delta.Y);
            }
            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsWritingMode) return;
            if (this.IsMouseCaptured)
            {
                this.Cursor = Cursors.Arrow;
                // Releasing capture ends the pan; until then every captured move keeps scrolling.
                this.ReleaseMouseCapture();
            }
            base.OnPreviewMouseUp(e);
        }

        private void fangda_Click(object sender, RoutedEventArgs e)
        {
            // Grows each page panel by 100 in width and height by rebuilding from the .xps, so
            // 800x600 becomes 900x700.
            ConvertAndDisplay(xpsFilePath, this.CurrentWidth + 100, this.CurrentHeight + 100);
        }

        private void suoxiao_Click(object sender, RoutedEventArgs e)
        {
            // Width never drops below 800: from 900x700 it goes to 800x600, and at 800 wide it
            // does nothing.
            if (this.CurrentWidth - 100 < 800) return;
            ConvertAndDisplay(xpsFilePath, this.CurrentWidth - 100, this.CurrentHeight - 100);
        }

        #endregion

        #region 撤消和重做

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            Undo(sender, e);
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            Redo(sender, e);
        }

        /// <summary>
        /// Queues every change to the canvas strokes, including the removal done by Empty_Click, as
        /// a command carrying the current editing mode and operation count.
        /// </summary>
        void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            //为了防止因为操作删除的笔迹中现存笔迹的是数据发生变化,执行Clone操作
            StrokeCollection addStrokes = new StrokeCollection(e.Added);
            StrokeCollection removeStrokes = new StrokeCollection(e.Removed);

            // 构造命令
            CommandItem command =
                new StrokesAddedOrRemovedCI(this._cmdStack, this.PictureInkCanvas.EditingMode, addStrokes, removeStrokes, this._editingOperationCount);

            //保存命令
            this._cmdStack.Enqueue(command);
        }

        /// <summary>
        /// 处理撤消和重做操作
        /// </summary>
        private static void OnExecutedCommands(object sender, ExecutedRoutedEventArgs e)
        {
            // The bindings sit on this window's own CommandBindings, so sender is the MainWindow
            // and the static handler reaches the instance through it.
            MainWindow mw = (MainWindow)sender;

            //撤消
            if (e.Command == ApplicationCommands.Undo)
                mw.Undo(sender, e);
                // 重做
            else if (e.Command == ApplicationCommands.Redo)
                mw.Redo(sender, e);
        }
        /// <summary>
        /// Undo and Redo are enabled only when the stack reports something to undo or redo, which
        /// also disables controls bound to these commands.
        /// </summary>
        private static void OnCanExecutedCommands(object sender, CanExecuteRoutedEventArgs e)
        {
            //是否可执行
            MainWindow mw = (MainWindow)sender;
            e.CanExecute = true; //默认可执行
            //撤消
            if (e.Command == ApplicationCommands.Undo)
                e.CanExecute = mw._cmdStack.CanUndo;
                //重做
            else if (e.Command == ApplicationCommands.Redo)
                e.CanExecute = mw._cmdStack.CanRedo;
        }

        /// <summary>
        /// 执行撤消
        /// </summary>
        void Undo(object sender, RoutedEventArgs e)
        {
            //从命令储存器弹出命令，执行撤消操作
            _cmdStack.Undo();
        }

        /// <summary>
        /// 重复执行
        /// </summary>
        void Redo(object sender, RoutedEventArgs e)
        {
            //从命令储存器弹出命令，执行重复操作
            _cmdStack.Redo();
        }

        /// <summary>
        /// 鼠标按键弹起后，操作计数加1
        /// </summary>
        void PictureInkCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Counted only in writing mode, so clicks while panning leave the number given to
            // later commands unchanged.
            if (IsWritingMode) _editingOperationCount++;
        }

        #endregion

        #region InkSave

        private void InkSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves only once a file has been picked. Colons are replaced because Windows file
            // names cannot contain them, so a time shown as 14:05:09 gives ink14_05_09.bmp.
            if (!string.IsNullOrEmpty(this.xpsFilePath))
            {
                string filename = DateTime.Now.ToLongTimeString().Replace(":", "_");
                string date = DateTime.Now.ToLongDateString();
                PleaseWait win = new PleaseWait();
                win.Owner = this;
                win.Show();
                // Filter 2 selects the bitmap branch of inkSave; the folder is the day folder made
                // in the constructor, or by inkSave if the app has run past midnight.
                inkSave(@"C:\iWiiBoardConfig\Snapshots\" + date + @"\ink" + filename + ".bmp", 2);
                win.Close();
            }
        }
        private void inkSave(string _FileName, int _iFilter)
        {
            try
            {
                // Creates the day folder if it is missing and does nothing when it already exists.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_FileName));
                // Saving maybe as Isf or as a Bitmap
                using (FileStream filestream = new FileStream(_FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // Filter 1 writes the strokes in ink serialized format; any other value
                    // renders a bitmap.
                    if (_iFilter == 1)// Ink File
                    {
                        PictureInkCanvas.Strokes.Save(filestream);
                        filestream.Close();
                    }
                    else // Image File
                    {
                        // Saving InkCanvas to a bitmap
                        RenderTargetBitmap rtb =
                            new RenderTargetBitmap((int)(this.ScrollViewer.ActualWidth), (int)(this.itemsControl.ActualHeight), 0, 0, PixelFormats.Default);

                        rtb.Render(this.PictureInkCanvas);

                        // Create a BMP bitmap encoder which knows how to save a .bmp file
                        BmpBitmapEncoder encoder = new BmpBitmapEncoder();

                        // Create frame from the rendered bitmap and add to encoder
                        encoder.Frames.Add(BitmapFrame.Create(rtb));

                        // Saving file
                        encoder.Save(filestream);
                        filestream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while creating the folder, opening the file, rendering or encoding
                // is shown as a message instead of propagating.
                MessageBox.Show(this, "保存失败：" + ex.Message, "OfficeDocs");
            }
        }

        private void Empty_Click(object sender, RoutedEventArgs e)
        {
            // Clearing raises StrokesChanged with every stroke removed, so it is queued on
            // _cmdStack like any other edit.
            this.PictureInkCanvas.Strokes.Clear();
        }

        #endregion

    }
}
