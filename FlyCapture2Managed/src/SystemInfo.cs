/*
 * Collects a description of the host's operating system, memory, processors, graphics and screen
 * in one mutable record with direct get/set properties. Nothing is gathered or computed here. Each
 * value is whatever a caller last assigned, with strings null and numbers zero until then.
 */
using System;

namespace FlyCapture2Managed
{
   public class SystemInfo
   {
      private OSType m_osType;
      private string m_osDescription;
      private ByteOrder m_byteOrder;
      /// <summary>
      /// Sizes and counts are unchecked UInt32 values, so zero cores or a zero screen width can be
      /// stored.
      /// </summary>
      private UInt32 m_systemMemorySize;
      private string m_cpuDescription;
      private UInt32 m_numCpuCores;
      /// <summary>
      /// driverList and libraryList are each a single string rather than a collection, and this
      /// class does not split or parse them.
      /// </summary>
      private string m_driverList;
      private string m_libraryList;
      private string m_gpuDescription;
      private UInt32 m_screenWidth;
      private UInt32 m_screenHeight;

      public OSType osType
      {
         get { return m_osType; }
         set { m_osType = value; }
      }

      public string osDescription
      {
         get { return m_osDescription; }
         set { m_osDescription = value; }
      }

      public ByteOrder byteOrder
      {
         get { return m_byteOrder; }
         set { m_byteOrder = value; }
      }

      public UInt32 systemMemorySize
      {
         get { return m_systemMemorySize; }
         set { m_systemMemorySize = value; }
      }

      public string cpuDescription
      {
         get { return m_cpuDescription; }
         set { m_cpuDescription = value; }
      }

      public UInt32 numCpuCores
      {
         get { return m_numCpuCores; }
         set { m_numCpuCores = value; }
      }
      public string driverList
      {
         get { return m_driverList; }
         set { m_driverList = value; }
      }
      public string libraryList
      {
         get { return m_libraryList; }
         set { m_libraryList = value; }
      }
      public string gpuDescription
      {
         get { return m_gpuDescription; }
         set { m_gpuDescription = value; }
      }
      public UInt32 screenWidth
      {
         get { return m_screenWidth; }
         set { m_screenWidth = value; }
      }
      public UInt32 screenHeight
      {
         get { return m_screenHeight; }
         set { m_screenHeight = value; }
      }
   }
}
