using System;
using System.Collections;
using System.Runtime.Serialization;
using TruCheckUSB;

namespace TruCheckMultiControls
{
    /// <summary>
    /// A class to manage a number of SelectionAreas.
    /// </summary>
    [Serializable]
    internal class AreaManager : ISerializable
    {
        #region Support classes

        /// <summary>
        /// Package up for groupID
        /// </summary>
        [Serializable]
        public class GroupIDInfo
        {
            /// <summary>
            /// Equality uses only the group ID, so a list of these can be searched with a plain
            /// int.
            /// </summary>
            int _groupID;
            int _areaCount;
            /// <summary>
            /// Constructor that sets ID alone
            /// </summary>
            public GroupIDInfo(int groupID)
            {
                _groupID = groupID;
                _areaCount = 0;
            }

            /// <summary>
            /// Constructor to init group id & count on objects that are made after the fact
            /// </summary>
            public GroupIDInfo(int groupID, int initialCount)
            {
                _groupID = groupID;
                _areaCount = initialCount;
            }

            /// <summary>
            /// Read only GroupId from constructor
            /// </summary>
            public int ID
            {
                get { return _groupID; }
            }

            /// <summary>
            /// Count of active selections with this group id
            /// </summary>
            public int AreaCount
            {
                get { return _areaCount; }
                set { _areaCount = value; }
            }

            /// <summary>
            /// Match on GroupInfoId if compare to GroupInfoId else if comare to int then only groupid part
            /// </summary>
            public override bool Equals(Object obj)
            {
                bool retVal = false;
                // This lets ArrayList.IndexOf(int) find the entry, because the list calls Equals
                // on its elements with the int argument.
                if ((null != obj) && ((obj is GroupIDInfo) || (obj is int)))
                {
                    if (obj is GroupIDInfo)
                    {
                        GroupIDInfo temp = obj as GroupIDInfo;
                        retVal = (this._groupID == temp._groupID);
                    }
                    else if (obj is int)
                    {
                        int groupId = (int)obj;
                        retVal = (this._groupID == groupId);
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Implicitly do here to avoid warning for overriding Equals without implementing this
            /// </summary>
            public override int GetHashCode()
            {
                // The hash uses reference identity while Equals uses the ID, so equal instances
                // may hash differently and must not be used as hashtable keys.
                return base.GetHashCode();
            }
        }
        #endregion support classes



        #region class variables
        /// <summary>
        /// Free group IDs; _usedGroupIDList and _settingsIDMap hold the groups in use and their
        /// settings, keyed by the same ID.
        /// </summary>
        Stack _availGroupIDStack;
        Hashtable _settingsIDMap;
        ArrayList _usedGroupIDList;
        ArrayList _selectedAreaList;

        SystemSettings _defaultSettings;
        /// <summary>
        /// The ID most recently taken by NextGroupID; serialization pushes it back temporarily so
        /// it is saved as available.
        /// </summary>
        int currentID;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public AreaManager()
        {
            _settingsIDMap = new Hashtable();
            _usedGroupIDList = new ArrayList();
            _selectedAreaList = new ArrayList();
            // The initial capacity matches the 99 IDs pushed by InitAvailGroupIDStack.
            _availGroupIDStack = new Stack(100);
            _defaultSettings = new SystemSettings();
            InitAvailGroupIDStack();
        }

        #region class properties
        public int NextGroupID
        {
            get
            {
                // Reading this property removes an ID from the stack; it throws
                // InvalidOperationException once all 99 IDs have been taken.
                currentID = (int)_availGroupIDStack.Pop();
                return currentID;
            }
        }

        public ArrayList AreaList
        {
            get
            {
                return _selectedAreaList;
            }
        }

        public ArrayList UsedGroupIDList
        {
            get { return _usedGroupIDList; }
        }

        public SystemSettings DefaultSettings
        {
            get { return _defaultSettings; }
            set { _defaultSettings = value; }
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Refills the stack with IDs 1 to 99, with 1 on top, so new groups are numbered upward
        /// from 1.
        /// </summary>
        public void InitAvailGroupIDStack()
        {
            _availGroupIDStack.Clear();
            //From highest to lowest so they don't appear in "random" order.
            for (int i = 99; i > 0; i--)
            {
                _availGroupIDStack.Push(i);
            }
        }

        public void AddToGroupIDStack(int id)
        {
            // Skipping IDs already present keeps each ID on the stack at most once.
            if (!_availGroupIDStack.Contains(id))
                _availGroupIDStack.Push(id);
        }

        #region methods that deal with Selection Areas (internal use only)
        //
        //These methods use the class members exclusively
        //
        /// <summary>
        /// Return a list of all of the SelectedAreaInfo objects (describe areas & settings for them)
        /// Scaled to match how it is presented in the imaging window
        /// Takes wider range of Parameters to allow this till the previous ui element scaling can be replaced
        /// </summary>
        public SelectedAreaInfo[] GetSelectionsList(double scaleX, double scaleY, SystemSettings.ImageRotations rotation, int imageWidth, int imageHeight)
        {

            int top = 0, left = 0, cnt = 0;
            SelectedAreaInfo[] retVal = null;

            //The many uses for the SelectedArea class really call for a cleaner approach somehow
            SelectedArea.ScaleFactorX = scaleX;
            SelectedArea.ScaleFactorY = scaleY;

            // When there are no areas, one zero-sized area at 0,0 with the default settings is
            // returned, so callers always get at least one element.
            if (_selectedAreaList.Count >= 1)
            {
                retVal = new SelectedAreaInfo[_selectedAreaList.Count];
                foreach (SelectedArea sArea in _selectedAreaList)
                {
                    switch (rotation)
                    {
                        case SystemSettings.ImageRotations.FlipY:
                            {
                                // Rotation mirrors the area inside the image, for example Y 10 and
                                // Height 20 in an image 100 high gives top 70.
                                top = imageHeight - (sArea.Y + sArea.Height);
                                left = sArea.X;
                                break;
                            }
                        case SystemSettings.ImageRotations.FlipXY:
                            {
                                top = imageHeight - (sArea.Y + sArea.Height);
                                left = imageWidth - (sArea.X + sArea.Width);
                                break;
                            }
                        case SystemSettings.ImageRotations.FlipX:
                            {
                                top = sArea.Y;
                                left = imageWidth - (sArea.X + sArea.Width);
                                break;
                            }
                        default:
                            {
                                top = sArea.Y;
                                left = sArea.X;
                                break;
                            }
                    }

                    // The settings are shared with the group map, not copied.
                    retVal[cnt++] = new SelectedAreaInfo() { Top = top, Left = left, Width = sArea.Width, Height = sArea.Height, Settings = GetAreaSettings(sArea) };
                }
            }
            else
            {
                //Produce one that is 0 size & 0,0
                retVal = new SelectedAreaInfo[1];
                retVal[0] = new SelectedAreaInfo() { Settings = _defaultSettings };
            }

            return retVal;
        }

        public SelectedArea GetSelectedArea(SelectionRectangle selRect)
        {
            int i = this._selectedAreaList.IndexOf(selRect);
            SelectedArea retVal = null;

            // An area that is not found returns null and nothing is marked selected.
            if (i != -1)
            {
                retVal = this._selectedAreaList[i] as SelectedArea;
                retVal.Selected = true;
            }
            return retVal;
        }

        public SystemSettings GetAreaSettings(SelectedArea area)
        {
            // Returns null when no settings exist for the area's group ID.
            return _settingsIDMap[area.GroupID] as SystemSettings;
        }

        private void CheckAspectAndSwitchContext(SelectedArea sArea, SystemSettings areaSettings)
        {
            double aspectRatio = 1;
            double dCastWidth = (double)sArea.Width;
            double dCastHeight = (double)sArea.Height;
            // A zero height gives infinity, which is treated as the wide 1D case.
            aspectRatio = dCastWidth / dCastHeight;

            // Curved control does not latch.
            if (aspectRatio >= 1.75)
            {
                areaSettings.activeContext = SystemSettings.ContextType.Context1D;
                areaSettings.ladderOrientation = false;
                areaSettings.currentMode = (short)SelectedAreaInfo.READER_MODE.SINGLE;
            }
            else if (aspectRatio <= 0.571)
            {
                areaSettings.activeContext = SystemSettings.ContextType.Context1D;
                areaSettings.ladderOrientation = true;
                areaSettings.currentMode = (short)SelectedAreaInfo.READER_MODE.SINGLE;
            }
            else if (aspectRatio > 0.571 && aspectRatio < 1.75)
            {
                areaSettings.activeContext = SystemSettings.ContextType.Context2D;
                areaSettings.currentMode = (short)SelectedAreaInfo.READER_MODE.FIRST_READ_WINS;
            }
        }

        public void SwitchAreaGroupID(SelectedArea areaToSwitchID, int newID)
        {
            if (areaToSwitchID.GroupID != newID)
            {
                SystemSettings settings;
                int pos = _usedGroupIDList.IndexOf(newID);
                int oldPos = _usedGroupIDList.IndexOf(areaToSwitchID.GroupID);

                // A target ID with no group creates one with count 0, which is raised to 1 below.
                if (pos == -1)
                {
                    //We are starting a new group that matches the new ID
                    settings = new SystemSettings();
                    settings.CopyFrom(_defaultSettings);

                    _settingsIDMap.Add(newID, settings);
                    _usedGroupIDList.Add(new GroupIDInfo(newID));
                    CheckAspectAndSwitchContext(areaToSwitchID, settings);
                }
                else
                {
                    //Grab the settings for the existing group
                    settings = _settingsIDMap[newID] as SystemSettings;
                }

                // Counts move only when the old group is known; otherwise a newly created target
                // group stays at count 0 and the area keeps its old ID.
                if (areaToSwitchID != null && oldPos != -1)
                {
                    //Decrement count on old ID & remove it from the hash if zero
                    GroupIDInfo info = _usedGroupIDList[oldPos] as GroupIDInfo;
                    info.AreaCount -= 1;
                    // Emptying the old group frees its ID and settings, so the ID can be handed
                    // out again.
                    if (info.AreaCount == 0)
                    {
                        //Returns a group id to the available list & remove from used list
                        _settingsIDMap.Remove(info.ID);
                        _usedGroupIDList.Remove(info);
                        AddToGroupIDStack(info.ID);
                        //Release it for gc...
                        info = null;
                    }
                    else if (info.AreaCount < 0)
                    {
                        info.AreaCount = 0;
                    }

                    //Increment count on new ID and switch the group ID to the new one
                    pos = _usedGroupIDList.IndexOf(newID);
                    info = _usedGroupIDList[pos] as GroupIDInfo;
                    info.AreaCount += 1;
                    areaToSwitchID.GroupID = newID;

                    //Set the Reader Context on this area
                    if (settings.currentMode == (short)SelectedAreaInfo.READER_MODE.MULTIPLE)
                    {
                        areaToSwitchID.SettingsContext = "1D/2D";
                    }
                    else
                    {
                        areaToSwitchID.SettingsContext = (settings.activeContext == SystemSettings.ContextType.Context1D) ? "1D" : "2D";
                    }
                }
            }
        }

        /// <summary>
        /// Adding the same area twice does nothing; a new group takes a copy of the defaults, then
        /// its context is chosen from the area's aspect ratio.
        /// </summary>
        public void AddToAreaList(SelectedArea areaToAdd)
        {
            if (!_selectedAreaList.Contains(areaToAdd))
            {
                SystemSettings settings;
                int pos = _usedGroupIDList.IndexOf(areaToAdd.GroupID);

                if (pos == -1)
                {
                    //We have a new group
                    settings = new SystemSettings();
                    settings.CopyFrom(this._defaultSettings);
                    _settingsIDMap.Add(areaToAdd.GroupID, settings);
                    _usedGroupIDList.Add(new GroupIDInfo(areaToAdd.GroupID, 1));
                    CheckAspectAndSwitchContext(areaToAdd, settings);
                }
                else
                {
                    //Existing group so up the count & grab the settings
                    GroupIDInfo info = _usedGroupIDList[pos] as GroupIDInfo;
                    settings = _settingsIDMap[info.ID] as SystemSettings;
                    info.AreaCount += 1;
                }

                //Set the Reader Context on this area
                if (settings.currentMode == (short)SelectedAreaInfo.READER_MODE.MULTIPLE)
                {
                    areaToAdd.SettingsContext = "1D/2D";
                }
                else
                {
                    areaToAdd.SettingsContext = (settings.activeContext == SystemSettings.ContextType.Context1D) ? "1D" : "2D";
                }

                // finally add to list of used areas
                _selectedAreaList.Add(areaToAdd);

                // use this to create the area ids that correspond to selections on the display
                areaToAdd.AreaID = _selectedAreaList.IndexOf(areaToAdd) + 1;
            }
        }

        /// <summary>
        /// Returns true only when removing the area emptied its group and returned that group ID to
        /// the stack.
        /// </summary>
        public bool RemoveFromAreaList(SelectedArea areaToRemove)
        {
            bool retVal = false;
            if (_selectedAreaList.Contains(areaToRemove))
            {
                int pos = _usedGroupIDList.IndexOf(areaToRemove.GroupID);
                if (pos != -1)
                {
                    //Decrement the number of selected areas w/ this groupid
                    GroupIDInfo info = _usedGroupIDList[pos] as GroupIDInfo;
                    if ((info.AreaCount = info.AreaCount - 1) == 0)
                    {
                        retVal = true;
                        //Returns a group id to the available list & remove from used list
                        _settingsIDMap.Remove(info.ID);
                        _usedGroupIDList.Remove(info);
                        AddToGroupIDStack(info.ID);
                        //Release it for gc. 
                        info = null;
                    }
                }

                _selectedAreaList.Remove(areaToRemove);
                areaToRemove = null;

                //re-setup the order for the IDs for the rest of the selections
                foreach (SelectedArea area in _selectedAreaList)
                {
                    // The remaining areas are renumbered so the IDs stay contiguous from 1 after a
                    // removal.
                    area.AreaID = _selectedAreaList.IndexOf(area) + 1;
                }
            }

            return retVal;
        }
        #endregion
        #endregion
        #region ISerializable Members

        /// <summary>
        /// The keys, counts and indexed names written here must match the deserializing constructor
        /// exactly.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int i = 0;

            //Important to save the map and the 2 lists in the same order - relies on order separately for each....
            //   you much match the order
            _availGroupIDStack.Push(currentID);

            info.AddValue("_settingsIDMapCount", _settingsIDMap.Count, typeof(int));
            foreach (DictionaryEntry kv in _settingsIDMap)
            {
                info.AddValue("Key_" + Convert.ToString(i), (int)kv.Key, typeof(int));
                info.AddValue("Settings_" + Convert.ToString(i++), (SystemSettings)kv.Value, typeof(SystemSettings));
            }

            i = 0;
            info.AddValue("_usedGroupIDListCount", _usedGroupIDList.Count, typeof(int));
            foreach (GroupIDInfo tmpGroupInfo in _usedGroupIDList)
            {
                info.AddValue("GroupIDInfo_" + Convert.ToString(i++), tmpGroupInfo, typeof(GroupIDInfo));
            }

            i = 0;
            info.AddValue("_selectedAreaListCount", _selectedAreaList.Count, typeof(int));
            foreach (SelectedArea tmpArea in _selectedAreaList)
            {
                info.AddValue("SelectedArea_" + Convert.ToString(i++), tmpArea, typeof(SelectedArea));
            }

            i = 0;
            info.AddValue("_availGroupIDStackCount", _availGroupIDStack.Count, typeof(int));
            // Enumeration goes from top to bottom, so IDStack_0 holds the top of the stack.
            foreach (int tmpInt in _availGroupIDStack)
            {
                info.AddValue("IDStack_" + Convert.ToString(i++), tmpInt, typeof(int));
            }
            // Undoes the temporary push made at the start of this method.
            _availGroupIDStack.Pop();
        }

        //Deserialize the script
        public AreaManager(SerializationInfo info, StreamingContext context)
        {
            int i = 0, j = 0;
            int iAVMCount = (int)info.GetValue("_settingsIDMapCount", typeof(int));
            int iUGIDCount = (int)info.GetValue("_usedGroupIDListCount", typeof(int));
            int iSelCount = (int)info.GetValue("_selectedAreaListCount", typeof(int));
            int iIDStacks = (int)info.GetValue("_availGroupIDStackCount", typeof(int));
            Object tmpObj = null;

            _settingsIDMap = new Hashtable();
            _usedGroupIDList = new ArrayList();
            _selectedAreaList = new ArrayList();
            _availGroupIDStack = new Stack();

            for (j = 0; j < iAVMCount; j++)
            {
                i = (int)info.GetValue("Key_" + Convert.ToString(j), typeof(int));
                tmpObj = info.GetValue("Settings_" + Convert.ToString(j), typeof(SystemSettings));
                // Loaded settings are validated before use; a null or mistyped entry is still
                // stored under its key.
                if (null != tmpObj && tmpObj is SystemSettings)
                {
                    (tmpObj as SystemSettings).Validate();
                }
                _settingsIDMap.Add(i, tmpObj);
            }

            for (j = 0; j < iUGIDCount; j++)
            {
                tmpObj = info.GetValue("GroupIDInfo_" + Convert.ToString(j), typeof(GroupIDInfo));
                _usedGroupIDList.Add(tmpObj);
            }

            for (j = 0; j < iSelCount; j++)
            {
                tmpObj = info.GetValue("SelectedArea_" + Convert.ToString(j), typeof(SelectedArea));
                _selectedAreaList.Add(tmpObj);
            }

            // Pushing from the last index down restores the saved order, with IDStack_0 back on
            // top.
            for (j = iIDStacks - 1; j >= 0; j--)
            {
                tmpObj = info.GetValue("IDStack_" + Convert.ToString(j), typeof(int));
                _availGroupIDStack.Push(tmpObj);
            }
        }
        #endregion
    }
}
