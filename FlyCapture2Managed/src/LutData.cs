/*
 * Records a lookup table's capability flags and dimensions as seven independent fields with plain
 * getters and setters.
 */
using System;

namespace FlyCapture2Managed
{
   public class LutData
   {
      /// <summary>
      /// The two flags are not linked: enabled can be true while supported is false.
      /// </summary>
      private bool m_supported;
      private bool m_enabled;
      /// <summary>
      /// The counts and bit depths start at zero and are never checked against each other. For
      /// example, numEntries is not computed from inputBitDepth, so inputBitDepth 8 with numEntries
      /// 0 can be stored.
      /// </summary>
      private UInt32 m_numBanks;
      private UInt32 m_numChannels;
      private UInt32 m_inputBitDepth;
      private UInt32 m_outputBitDepth;
      private UInt32 m_numEntries;

      public bool supported
      {
         get { return m_supported; }
         set { m_supported = value; }
      }

      public bool enabled
      {
         get { return m_enabled; }
         set { m_enabled = value; }
      }

      public UInt32 numBanks
      {
         get { return m_numBanks; }
         set { m_numBanks = value; }
      }

      public UInt32 numChannels
      {
         get { return m_numChannels; }
         set { m_numChannels = value; }
      }

      public UInt32 inputBitDepth
      {
         get { return m_inputBitDepth; }
         set { m_inputBitDepth = value; }
      }

      public UInt32 outputBitDepth
      {
         get { return m_outputBitDepth; }
         set { m_outputBitDepth = value; }
      }

      public UInt32 numEntries
      {
         get { return m_numEntries; }
         set { m_numEntries = value; }
      }
   }
}
