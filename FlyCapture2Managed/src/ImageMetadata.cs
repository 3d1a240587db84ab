/*
 * Holds ten raw unsigned 32-bit values, one per kind of embedded image data, following the same
 * order and naming as the slots of EmbeddedImageInfo. Every property reads and writes its field
 * directly. There is no decoding, no range check and no link to whether the matching
 * EmbeddedImageInfo entry is switched on.
 */
using System;

namespace FlyCapture2Managed
{
   public class ImageMetadata
   {
      /// <summary>
      /// All values start at zero, so a zero here cannot by itself be told apart from a field that
      /// was never filled in.
      /// </summary>
      private UInt32 m_embeddedTimeStamp;
      private UInt32 m_embeddedGain;
      private UInt32 m_embeddedShutter;
      private UInt32 m_embeddedBrightness;
      private UInt32 m_embeddedExposure;
      private UInt32 m_embeddedWhiteBalance;
      private UInt32 m_embeddedFrameCounter;
      private UInt32 m_embeddedStrobePattern;
      private UInt32 m_embeddedGPIOPinState;
      private UInt32 m_embeddedROIPosition;

      /// <summary>
      /// Each value is stored exactly as given; any interpretation of its bits is left to the
      /// caller.
      /// </summary>
      public UInt32 embeddedTimeStamp
      {
         get { return m_embeddedTimeStamp; }
         set { m_embeddedTimeStamp = value; }
      }

      public UInt32 embeddedGain
      {
         get { return m_embeddedGain; }
         set { m_embeddedGain = value; }
      }

      public UInt32 embeddedShutter
      {
         get { return m_embeddedShutter; }
         set { m_embeddedShutter = value; }
      }

      public UInt32 embeddedBrightness
      {
         get { return m_embeddedBrightness; }
         set { m_embeddedBrightness = value; }
      }

      public UInt32 embeddedExposure
      {
         get { return m_embeddedExposure; }
         set { m_embeddedExposure = value; }
      }

      public UInt32 embeddedWhiteBalance
      {
         get { return m_embeddedWhiteBalance; }
         set { m_embeddedWhiteBalance = value; }
      }

      public UInt32 embeddedFrameCounter
      {
         get { return m_embeddedFrameCounter; }
         set { m_embeddedFrameCounter = value; }
      }

      public UInt32 embeddedStrobePattern
      {
         get { return m_embeddedStrobePattern; }
         set { m_embeddedStrobePattern = value; }
      }

      public UInt32 embeddedGPIOPinState
      {
         get { return m_embeddedGPIOPinState; }
         set { m_embeddedGPIOPinState = value; }
      }

      public UInt32 embeddedROIPosition
      {
         get { return m_embeddedROIPosition; }
         set { m_embeddedROIPosition = value; }
      }
   }
}
