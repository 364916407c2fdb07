using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace DraveZo.SBSDK
{
    /// <summary>
    /// Kind of contact a board or the system reports. The first five values are the numbers the
    /// board service writes into LastMouseEventInfo.m_inputType.
    /// </summary>
    public enum InputType
    {
        Undefined = 0, None = Undefined, Unknown = Undefined, UnKnown = Undefined, IT_NULL = Undefined, UNDETERMINED = Undefined,
        Finger = 1, Touch = Finger, eFinger = Finger, INPUT_TYPE_FINGER = Finger, IT_FINGER = Finger, SBSDK_INPUT_TYPE_FINGER = Finger, HIDFinger = Finger,
        Pen = 2, PEN = Pen, eStylus = Pen, INPUT_TYPE_PEN = Pen, Stylus = Pen, Pen1 = Pen, IT_PEN = Pen, SBSDK_INPUT_TYPE_PEN = Pen, HIDPen = Pen,
        Eraser = 3, IT_ERASER = Eraser, CornerEraser = Eraser, HIDEraser = Eraser,
        Mouse = 4, NotBoard = Mouse, eMouse = Mouse, IT_MOUSE = Mouse, INPUT_TYPE_MOUSE = Mouse, SBSDK_INPUT_TYPE_MOUSE = Mouse, Software = Mouse, Hid = Mouse, HIDMouseInput = Mouse,
        Pen2 = 5, IT_PEN2 = Pen2, eStylus2 = Pen2, INPUT_TYPE_PEN2 = Pen2, SPen = Pen2, PenID = Pen2,
        Laser = 6, AlwaysDraw = 7, WasUnknown = 8, BarTap = 9,
    }

    /// <summary>
    /// What the program knows of the attached boards.
    /// </summary>
    public interface IBoardDataSource
    {
        bool IsHIDModeOnly(int boardNum);
        bool IsBoardSB4SeriesWithMultiTouch(System.Windows.Point pt);
    }

    /// <summary>
    /// The record the board service keeps in shared memory about the last mouse event it made;
    /// the layout is the writer's.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LastMouseEventInfo
    {
        public Int32 m_structLength;
        public Int32 m_pointerID;
        public Int32 m_inputType;
        public UInt32 m_timestamp;
    }

    public interface ISharedMemoryAccessor
    {
        void OpenExisting(string mapName, MemoryMappedFileRights rights);
        T ReadStruct<T>() where T : struct;
    }

    /// <summary>
    /// Reads a struct from the start of a named memory-mapped file.
    /// </summary>
    public class SharedMemoryAccessor : ISharedMemoryAccessor
    {
        private MemoryMappedFile _file;

        public void OpenExisting(string mapName, MemoryMappedFileRights rights)
        {
            _file = MemoryMappedFile.OpenExisting(mapName, rights);
        }

        public T ReadStruct<T>() where T : struct
        {
            T value;
            using (MemoryMappedViewAccessor view = _file.CreateViewAccessor(0, Marshal.SizeOf(typeof(T)), MemoryMappedFileAccess.Read))
            {
                view.Read(0, out value);
            }
            return value;
        }
    }
}
