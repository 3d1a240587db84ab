/*
 * Defines one small settings class per output format, each a set of plain properties whose
 * starting values are fixed in its constructor. Options with no constructor assignment keep their
 * type default, so PngOption.interlaced and JpegOption.progressive start false. No class validates
 * what callers later assign, and none refers to another.
 */
using System;

namespace FlyCapture2Managed
{
   public class PngOption
   {
      private bool m_interlaced;
      private UInt32 m_compressionLevel;

      public bool interlaced
      {
         get { return m_interlaced; }
         set { m_interlaced = value; }
      }

      public UInt32 compressionLevel
      {
         get { return m_compressionLevel; }
         set { m_compressionLevel = value; }
      }

      public PngOption()
      {
         // A new PngOption therefore starts at level 6 rather than the UInt32 default of zero; the
         // setter accepts any unsigned value.
         this.compressionLevel = 6;
      }
   }

   public class PpmOption
   {
      private bool m_binaryFile;

      public bool binaryFile
      {
         get { return m_binaryFile; }
         set { m_binaryFile = value; }
      }

      public PpmOption()
      {
         // PpmOption and PgmOption each set the binaryFile default of true separately, so changing
         // one class's default leaves the other unchanged.
         this.binaryFile = true;
      }
   }

   public class PgmOption
   {
      private bool m_binaryFile;

      public bool binaryFile
      {
         get { return m_binaryFile; }
         set { m_binaryFile = value; }
      }

      public PgmOption()
      {
         this.binaryFile = true;
      }
   }

   public class TiffOption
   {
      /// <summary>
      /// Members carry explicit numbers and are listed out of numeric order. Casting gives those
      /// numbers, for example (int)Lzw is 7, and reordering the lines changes nothing.
      /// </summary>
      public enum CompressionMethod
      {
         Lzw = 7,
         CcittFax4 = 6,
         CcittFax3 = 5,
         AdobeDeflate = 4,
         Deflate = 3,
         PackBits = 2,
         Jpeg = 8,
         None = 1
      };

      private CompressionMethod m_compression;

      public CompressionMethod compression
      {
         get { return m_compression; }
         set { m_compression = value; }
      }

      public TiffOption()
      {
         // An unset enum field would hold 0, which matches none of the named members, so the
         // constructor assigns Lzw explicitly.
         this.compression = TiffOption.CompressionMethod.Lzw;
      }
   }

   public class JpegOption
   {
      private bool m_progressive;
      private UInt32 m_quality;

      public bool progressive
      {
         get { return m_progressive; }
         set { m_progressive = value; }
      }

      public UInt32 quality
      {
         get { return m_quality; }
         set { m_quality = value; }
      }

      /// <summary>
      /// quality defaults to 75 here and in MJPGOption, but this field is unsigned, while
      /// MJPGOption's is Int32 and can hold negative values.
      /// </summary>
      public JpegOption()
      {
         this.quality = 75;
      }
   }

   public class Jpg2Option
   {
      private UInt32 m_quality;

      public UInt32 quality
      {
         get { return m_quality; }
         set { m_quality = value; }
      }

      public Jpg2Option()
      {
         // Jpg2Option has its own default of 16, separate from the 75 used by the JPEG option
         // classes.
         this.quality = 16;
      }
   }

   public class AviOption
   {
      private float m_frameRate;

      public float frameRate
      {
         get { return m_frameRate; }
         set { m_frameRate = value; }
      }

      public AviOption()
      {
         // AviOption, MJPGOption and H264Option each set frameRate to 15 independently. The float
         // field can also hold zero or negative values, and nothing here rejects them.
         this.frameRate = 15.00f;
      }
   }

   public class MJPGOption
   {
      private float m_frameRate;
      private Int32 m_quality;

      public float frameRate
      {
         get { return m_frameRate; }
         set { m_frameRate = value; }
      }

      public Int32 quality
      {
         get { return m_quality; }
         set { m_quality = value; }
      }

      public MJPGOption()
      {
         this.frameRate = 15.00f;
         this.quality = 75;
      }
   }

   public class H264Option
   {
      private float m_frameRate;
      private Int32 m_width;
      private Int32 m_height;
      private Int32 m_bitrate;

      public float frameRate
      {
         get { return m_frameRate; }
         set { m_frameRate = value; }
      }

      public Int32 width
      {
         get { return m_width; }
         set { m_width = value; }
      }

      public Int32 height
      {
         get { return m_height; }
         set { m_height = value; }
      }

      public Int32 bitrate
      {
         get { return m_bitrate; }
         set { m_bitrate = value; }
      }

      public H264Option()
      {
         this.frameRate = 15.00f;
         // width and height start at 0 and bitrate at 1000000; these values are only stored, and
         // no relation among them is computed.
         this.width = 0;
         this.height = 0;
         this.bitrate = 1000000;
      }
   }
}
