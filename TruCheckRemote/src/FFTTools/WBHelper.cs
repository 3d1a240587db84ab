using FFTTools;
using System;
using System.IO;
using System.Runtime.InteropServices;


// DIRECTIONS
//
// (1) - Use SaveWBFactorsToFile to save in frequency space
// (2) - Use and SaveLegacyWBFactorsToFile to save in spatial space

namespace FFTTools
{
    /// <summary>
    /// Reads and writes white-balance shading data in frequency form, held in one static 512x512
    /// grid shared by all callers, so calls must not overlap.
    /// </summary>
    class WBHelper
    {

        
        // breif - saves white balance shading data to file - should be done only once
        // fileName - the full path and file name of file to write to
        // returns - a void
        public static void SaveWBFactorsToFile(String fileName)
        {
            System.IO.FileStream fs = null;
            System.IO.BinaryWriter writer = null;
            Exception exception = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Create);
                writer = new BinaryWriter(fs);

                // File layout: 4 header bytes, then (fftSize/2+1)*fftSize real floats, then the
                // same number of imaginary floats, for rows 0..256. The reader checks only the
                // fourth byte, the version.
                Byte[] header = new Byte[4]{87,87,66,0}; //'WWB' + version   Note: first three chars are the letters: 'W' 'W' 'B' . The 4th character is version of filemat

                writer.Write(header, 0, 4);                                      // write header

                for (int i = 0; i <= fftSize / 2; i++)
                {
                    for (int j = 0; j < fftSize; j++)
                    {
                        // write the 512 complex numbers that represent the top half of the 512x512 - including middle line (i = 256)
                        writer.Write( (float)frequencyInformation[i ,j].real );     // write real part of ComplexManaged object
                    }
                }

                for (int i = 0; i <= fftSize / 2; i++)
                {
                    for (int j = 0; j < fftSize; j++)
                    {
                        // write the 512 complex numbers that represent the top half of the 512x512 - including middle line (i = 256)
                        writer.Write( (float)frequencyInformation[i ,j].imag );    // write imag part of ComplexManaged object
                    }
                }

                // now, close the writer and the filestream
                writer.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        // breif - saves white balance shading data to file - should be done only once
        // fileName - the full path and file name of file to write to
        // imageWidth - the width of the image
        // imageHeight - the height of the image
        // shadeInfo - ptr to image containing shade information as single shorts
        // returns - void
        public unsafe static void SaveLegacyWBFactorsToFile(String fileName, Int32 imageWidth, Int32 imageHeight, UInt16* shadeInfo)
        {
            System.IO.FileStream fs = null;
            System.IO.BinaryWriter writer = null;
            Exception exception = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Create);
                writer = new BinaryWriter(fs);
                
                // Writes imageWidth*imageHeight 16-bit values with no header, cast to signed, so
                // values above 32767 are stored with the top bit as a sign bit.
                for (Int32 i = 0; i < imageWidth*imageHeight; ++i)
                {
                    writer.Write((Int16)(shadeInfo[i])); // write 2 byte integer
                }
      
                // now, close the writer and the filestream
                writer.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
               if (writer != null)
               {
                   writer.Dispose();
               }
               if (fs != null)
               {
                   fs.Dispose();
               }
            }
        }

        // brief - reads and acts on a white balance file
        // initializes FFT if valid file
        // imageWidth - the width of the image
        // imageHeight - the height of the image
        // shadeInfo - ptr to image containing shade information as single shorts 
        // returns - true if able to read and save data
        [return: MarshalAs(UnmanagedType.Bool)]
        public unsafe static bool ReadWBFactorsFromFile( System.IO.BinaryReader reader, Int32 imageWidth, Int32 imageHeight, UInt16* shadeInfo )
        {
            bool retVal = false;

            // Seek to offset 3, the version byte, which ReadChar takes as one char under the
            // reader's encoding.
            reader.BaseStream.Seek(3, System.IO.SeekOrigin.Begin);		// skip the filetype and the padding
            Char versionNumber = reader.ReadChar();
            if ((SByte)versionNumber == 0)
            {
                Int32 i, column;

                for (i = 0; i <= fftSize/2; i++)
                {
                    // Only half the spectrum is stored, so each value is mirrored to the
                    // conjugate-symmetric cell at ((N-i) mod N, (N-j) mod N), with the imaginary
                    // part negated. For example, row 1, column 2 also fills row 511, column 510.
                    int mirrorRow = (int)(fftSize - i) & (int)(fftSize - 1);
                    int mirrorCol = 0;
                    for ( column = 0; column < fftSize; column++, mirrorCol = (mirrorCol-1) & (int)(fftSize-1) )
                    {
                        Single fv = reader.ReadSingle();
                        frequencyInformation[i, column].real = fv;
                        frequencyInformation[mirrorRow, mirrorCol].real = fv;
                    }
                }

                for (i = 0; i <= fftSize/2; i++)
                {
                    int mirrorRow = (int)(fftSize - i) & (int)(fftSize - 1);
                    int mirrorCol = 0;
                    for ( column = 0; column < fftSize; column++, mirrorCol = (mirrorCol-1) & (int)(fftSize-1) )
                    {
                        Single fv = reader.ReadSingle();
                        frequencyInformation[i, column].imag = fv;
                        frequencyInformation[mirrorRow, mirrorCol].imag = -1f * fv;
                    }
                }

                // now compute the FFT of the freqInfo
                FastFourierTransform2D.FFT2D(frequencyInformation, (Int32)fftSize, (Int32)fftSize, 0);

		        // now copied interpolated C frequency information to imagepel image
                for (Int32 row = 0; row < imageHeight; ++row)
                {
                    for (Int32 col = 0; col < imageWidth; ++col)
                    {
                        shadeInfo[ row * imageWidth + col ] = (UInt16)FastFourierTransform2D.GetRealInterpolatedPoint(frequencyInformation, (Int32)fftSize, row, col, imageWidth, imageHeight );
                    }
                }
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// These values are tied together: the grid is always allocated 512x512, so fftSize must
        /// match that allocation, and the file format depends on it.
        /// </summary>
        private static uint fftSize = 512;
        private static double frequencyRadius = 35;
        private static ComplexManaged[,] frequencyInformation = new ComplexManaged[512, 512];
    }
}
