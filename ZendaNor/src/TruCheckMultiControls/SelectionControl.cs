using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TruCheckUSB;

namespace TruCheckUSB
{
    /// <summary>
    /// Asks the host to edit settings: those of the selected area's group (isDefault false), or
    /// the defaults new groups are copied from (isDefault true).
    /// </summary>
    public delegate void AreaSettingsRequestedEventHandler(SystemSettings settings, bool isDefault);
}

namespace TruCheckMultiControls
{
    /// <summary>
    /// The layer over the image on which the areas to verify are drawn. While AllowSelection is on,
    /// a left-button drag on empty space draws an area into the current group, and each area
    /// carries handles to move and resize it. A click selects the area under the pointer, a double
    /// click raises DoubleClicked, and the context menu edits settings, groups and areas.
    /// Positions are in this control's units; GetSelectionsList scales them to the image.
    /// </summary>
    public class SelectionControl : Canvas
    {
        private AreaManager areaManager = new AreaManager();
        private SelectedArea selected;
        private int currentGroupID;
        private bool allowSelection;
        private ResourceDictionary stringResources;
        private Point dragStart;
        private Rectangle rubberBand;

        public event RoutedEventHandler DoubleClicked;
        public event RoutedEventHandler PrintStripReport;
        public event RoutedEventHandler CurrentGroupIDChanged;
        public event AreaSettingsRequestedEventHandler AreaSettingsRequested;

        public SelectionControl()
        {
            // A background makes empty space take the mouse, so areas can be drawn there.
            Background = Brushes.Transparent;
            ClipToBounds = true;
            currentGroupID = areaManager.NextGroupID;
            BuildContextMenu();
        }

        #region Properties

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        /// <summary>
        /// The group new areas are drawn into.
        /// </summary>
        public int CurrentGroupID
        {
            get { return currentGroupID; }
        }

        /// <summary>
        /// One-based ID of the selected area, -1 when none is selected.
        /// </summary>
        public int SelectedAreaID
        {
            get { return selected == null ? -1 : selected.AreaID; }
        }

        /// <summary>
        /// The settings of the selected area's group, or the defaults when none is selected.
        /// </summary>
        public SystemSettings SelectedAreaSettings
        {
            get { return selected == null ? DefaultSettings : areaManager.GetAreaSettings(selected); }
        }

        public SystemSettings DefaultSettings
        {
            get { return areaManager.DefaultSettings; }
            set { areaManager.DefaultSettings = value; }
        }

        /// <summary>
        /// Drawing, moving, resizing, regrouping and deleting areas are allowed only while this is
        /// on. Turning it on also takes the grade colours and uniformity values of the last results
        /// off the areas.
        /// </summary>
        public bool AllowSelection
        {
            get { return allowSelection; }
            set
            {
                allowSelection = value;
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                foreach (SelectedArea area in areaManager.AreaList)
                {
                    if (layer != null)
                    {
                        layer.Remove(area.AoiAdorner);
                        if (value)
                            layer.Add(area.AoiAdorner);
                    }
                    if (value)
                    {
                        area.RestoreAreaColor();
                        area.ShowCUText = false;
                    }
                }
            }
        }

        public ResourceDictionary StringResources
        {
            get { return stringResources; }
            set
            {
                stringResources = value;
                BuildContextMenu();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The areas in image pixels, in area ID order. For example, with ImageWidth 640 on a
        /// control 320 wide, an area drawn at left 10 is at left 20 in the image.
        /// </summary>
        public SelectedAreaInfo[] GetSelectionsList(SystemSettings.ImageRotations rotation)
        {
            return areaManager.GetSelectionsList(ImageWidth / ActualWidth, ImageHeight / ActualHeight,
                                                 rotation, ImageWidth, ImageHeight);
        }

        /// <summary>
        /// Selects the area at the zero-based index and marks it with a thick dashed outline.
        /// </summary>
        public void HighlightSelectedArea(int index)
        {
            Select(AreaAt(index), true);
        }

        public void SetSelectedAreaGradeColor(int index, Color color)
        {
            SelectedArea area = AreaAt(index);
            if (area != null)
                area.SetGradeColor(color);
        }

        public void SetSelectedAreaContrastUniformityValue(int index, int value)
        {
            SelectedArea area = AreaAt(index);
            if (area != null)
            {
                area.SetCUText(value);
                area.ShowCUText = true;
            }
        }

        public void SaveAreaManagerToFile(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                new BinaryFormatter().Serialize(stream, areaManager);
            }
        }

        /// <summary>
        /// Replaces the areas and groups with those saved in the file. The defaults stay, as they
        /// are not saved, and the current group is the one that was current when saved.
        /// </summary>
        public void RestoreAreaManagerFromFile(string fileName)
        {
            AreaManager restored;
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                restored = (AreaManager)new BinaryFormatter().Deserialize(stream);
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            foreach (SelectedArea area in areaManager.AreaList)
            {
                Children.Remove(area.AoiRect);
                if (layer != null)
                    layer.Remove(area.AoiAdorner);
            }

            restored.DefaultSettings = areaManager.DefaultSettings;
            areaManager = restored;
            selected = null;
            foreach (SelectedArea area in areaManager.AreaList)
            {
                // The saved areas come back with no fill brushes: they get their group colours.
                area.RestoreAreaColor();
                ShowArea(area);
            }

            // Saving put the current group ID back on top of the free IDs, so it comes off first.
            SetCurrentGroupID(areaManager.NextGroupID);
        }

        #endregion

        #region Mouse

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.ClickCount == 2)
            {
                if (DoubleClicked != null)
                    DoubleClicked(this, new RoutedEventArgs());
                return;
            }

            SelectedArea area = FindArea(e.OriginalSource);
            Select(area, false);
            if (area == null && allowSelection)
            {
                dragStart = e.GetPosition(this);
                rubberBand = new Rectangle() { Stroke = Brushes.Red, StrokeDashArray = new DoubleCollection() { 2, 2 } };
                Children.Add(rubberBand);
                MoveRubberBand(dragStart);
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (rubberBand != null)
                MoveRubberBand(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (rubberBand == null)
                return;

            Rect rect = DragRect(e.GetPosition(this));
            Children.Remove(rubberBand);
            rubberBand = null;
            ReleaseMouseCapture();

            // Areas smaller than 8 units either way are dropped, the smallest size a resize allows.
            if (rect.Width > 8 && rect.Height > 8)
                AddArea(rect);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            // The context menu acts on the area under the pointer.
            Select(FindArea(e.OriginalSource), false);
        }

        #endregion

        #region Private Methods

        private Rect DragRect(Point p)
        {
            p.X = Math.Max(0, Math.Min(p.X, ActualWidth - 1));
            p.Y = Math.Max(0, Math.Min(p.Y, ActualHeight - 1));
            return new Rect(dragStart, p);
        }

        private void MoveRubberBand(Point p)
        {
            Rect rect = DragRect(p);
            Canvas.SetLeft(rubberBand, rect.X);
            Canvas.SetTop(rubberBand, rect.Y);
            rubberBand.Width = rect.Width;
            rubberBand.Height = rect.Height;
        }

        private void AddArea(Rect rect)
        {
            SelectedArea area = new SelectedArea();
            area.GroupID = currentGroupID;
            area.SetVertices(rect.TopLeft, rect.BottomRight);
            Canvas.SetLeft(area.AoiRect, rect.X);
            Canvas.SetTop(area.AoiRect, rect.Y);
            areaManager.AddToAreaList(area);
            ShowArea(area);
            Select(area, false);
        }

        private void ShowArea(SelectedArea area)
        {
            Children.Add(area.AoiRect);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (allowSelection && layer != null)
                layer.Add(area.AoiAdorner);
        }

        private SelectedArea AreaAt(int index)
        {
            // With no areas drawn the whole image is verified as one area, which has no shape here.
            return index >= 0 && index < areaManager.AreaList.Count ? (SelectedArea)areaManager.AreaList[index] : null;
        }

        private SelectedArea FindArea(object source)
        {
            SelectionRectangle rect = source as SelectionRectangle;
            return rect == null ? null : areaManager.GetSelectedArea(rect);
        }

        private void Select(SelectedArea area, bool highlight)
        {
            selected = area;
            foreach (SelectedArea a in areaManager.AreaList)
            {
                a.Selected = (a == area);
                a.HighlightArea = highlight && (a == area);
            }
        }

        private void SetCurrentGroupID(int id)
        {
            currentGroupID = id;
            if (CurrentGroupIDChanged != null)
                CurrentGroupIDChanged(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Starts a group with a free ID. A current group no area uses yet is already new and stays.
        /// </summary>
        private void NewGroup()
        {
            if (areaManager.UsedGroupIDList.IndexOf(currentGroupID) != -1)
                SetCurrentGroupID(areaManager.NextGroupID);
        }

        private void MoveToCurrentGroup()
        {
            if (selected != null && allowSelection)
                areaManager.SwitchAreaGroupID(selected, currentGroupID);
        }

        private void DeleteSelectedArea()
        {
            if (selected == null || !allowSelection)
                return;

            int groupID = selected.GroupID;
            Children.Remove(selected.AoiRect);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
                layer.Remove(selected.AoiAdorner);
            // Emptying the current group put its ID back on the free list; it is taken again so
            // the next area drawn still joins it.
            if (areaManager.RemoveFromAreaList(selected) && groupID == currentGroupID)
                currentGroupID = areaManager.NextGroupID;
            selected = null;
        }

        private void BuildContextMenu()
        {
            ContextMenu menu = new ContextMenu();
            AddMenuItem(menu, "areaSettings", "Area Settings...", (s, e) =>
            {
                if (selected != null && AreaSettingsRequested != null)
                    AreaSettingsRequested(areaManager.GetAreaSettings(selected), false);
            });
            AddMenuItem(menu, "defaultSettings", "Default Settings...", (s, e) =>
            {
                if (AreaSettingsRequested != null)
                    AreaSettingsRequested(DefaultSettings, true);
            });
            AddMenuItem(menu, "newGroup", "New Group", (s, e) => NewGroup());
            AddMenuItem(menu, "addToCurrentGroup", "Add to Current Group", (s, e) => MoveToCurrentGroup());
            AddMenuItem(menu, "deleteArea", "Delete Area", (s, e) => DeleteSelectedArea());
            AddMenuItem(menu, "printStripReport", "Print Strip Report", (s, e) =>
            {
                if (PrintStripReport != null)
                    PrintStripReport(this, new RoutedEventArgs());
            });
            ContextMenu = menu;
        }

        private void AddMenuItem(ContextMenu menu, string key, string text, RoutedEventHandler click)
        {
            MenuItem item = new MenuItem();
            item.Header = (stringResources == null ? null : stringResources[key] as string) ?? text;
            item.Click += click;
            menu.Items.Add(item);
        }

        #endregion
    }
}
