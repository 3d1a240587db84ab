/*
 * Describes, for ten kinds of per-image data, whether each is available and whether it is switched
 * on, as one EmbeddedImageInfoProperty object per kind. The EmbeddedImageInfo constructor fills
 * every slot with a fresh property object, so a new instance reports all ten as unavailable and
 * off rather than holding nulls. The slots remain settable afterward. No code here ties the two
 * flags together or links the ten entries to one another.
 */
namespace FlyCapture2Managed
{
   /// <summary>
   /// Both flags start false and are set independently; nothing stops onOff being true while
   /// available is false.
   /// </summary>
   public class EmbeddedImageInfoProperty
   {
      private bool m_available;
      private bool m_onOff;

      public bool available
      {
         get { return m_available; }
         set { m_available = value; }
      }

      public bool onOff
      {
         get { return m_onOff; }
         set { m_onOff = value; }
      }
   }

   public class EmbeddedImageInfo
   {
      private EmbeddedImageInfoProperty m_timestamp;
      private EmbeddedImageInfoProperty m_gain;
      private EmbeddedImageInfoProperty m_shutter;
      private EmbeddedImageInfoProperty m_brightness;
      private EmbeddedImageInfoProperty m_exposure;
      private EmbeddedImageInfoProperty m_whiteBalance;
      private EmbeddedImageInfoProperty m_frameCounter;
      private EmbeddedImageInfoProperty m_strobePattern;
      private EmbeddedImageInfoProperty m_GPIOPinState;
      private EmbeddedImageInfoProperty m_ROIPosition;

      /// <summary>
      /// Each slot setter replaces the whole object, and it accepts null, which removes the
      /// constructor's guarantee that every slot is non-null.
      /// </summary>
      public EmbeddedImageInfoProperty timestamp
      {
         get { return m_timestamp; }
         set { m_timestamp = value; }
      }

      public EmbeddedImageInfoProperty gain
      {
         get { return m_gain; }
         set { m_gain = value; }
      }

      public EmbeddedImageInfoProperty shutter
      {
         get { return m_shutter; }
         set { m_shutter = value; }
      }

      public EmbeddedImageInfoProperty brightness
      {
         get { return m_brightness; }
         set { m_brightness = value; }
      }

      public EmbeddedImageInfoProperty exposure
      {
         get { return m_exposure; }
         set { m_exposure = value; }
      }

      public EmbeddedImageInfoProperty whiteBalance
      {
         get { return m_whiteBalance; }
         set { m_whiteBalance = value; }
      }

      public EmbeddedImageInfoProperty frameCounter
      {
         get { return m_frameCounter; }
         set { m_frameCounter = value; }
      }

      public EmbeddedImageInfoProperty strobePattern
      {
         get { return m_strobePattern; }
         set { m_strobePattern = value; }
      }

      public EmbeddedImageInfoProperty GPIOPinState
      {
         get { return m_GPIOPinState; }
         set { m_GPIOPinState = value; }
      }

      public EmbeddedImageInfoProperty ROIPosition
      {
         get { return m_ROIPosition; }
         set { m_ROIPosition = value; }
      }

      /// <summary>
      /// Every slot gets its own instance, so toggling timestamp.onOff does not affect gain or any
      /// other entry.
      /// </summary>
      public EmbeddedImageInfo()
      {
         this.timestamp = new EmbeddedImageInfoProperty();
         this.gain = new EmbeddedImageInfoProperty();
         this.shutter = new EmbeddedImageInfoProperty();
         this.brightness = new EmbeddedImageInfoProperty();
         this.exposure = new EmbeddedImageInfoProperty();
         this.whiteBalance = new EmbeddedImageInfoProperty();
         this.frameCounter = new EmbeddedImageInfoProperty();
         this.strobePattern = new EmbeddedImageInfoProperty();
         this.GPIOPinState = new EmbeddedImageInfoProperty();
         this.ROIPosition = new EmbeddedImageInfoProperty();
      }
   }
}
