/*
 * Wraps a native engine handle for managed callers. The constructor obtains the handle from
 * Module1, and each public method passes it, with its arguments, to the matching Module1 function.
 * String arguments become zero-terminated UTF-8 copies in unmanaged memory, or a UTF-16 copy with
 * a byte count for the file name. Returned UTF-8 strings come back as managed strings.
 * get_image_info and get_color_info store the native pointers they receive in fields that the
 * imageid and colorspaceid properties read, so each property reflects the latest call.
 * TETException carries an error number, API name and message. Dispose or the finalizer deletes the
 * handle, and the disposed flag keeps a repeated release from deleting it again.
 */
using System;

namespace TET_dotnet
{
    /// <summary>
    /// Only the three-argument constructor fills Errnum, Apiname and Errmsg; the other constructors
    /// leave Errnum at 0 and both strings null.
    /// </summary>
    public class TETException : System.ApplicationException
    {
        public TETException(Int32 errnum, string apiname, string Message) : base(Message)
        {
            this.Errnum = errnum;
            this.Apiname = apiname;
            this.Errmsg = Message;
        }
        public TETException(string Message, Exception inner) : base(Message, inner) { }
        public TETException(string Message) : base(Message) { }
        public TETException() : base() { }
        /// <summary>
        /// These accessors return the public fields directly, so any later assignment to a field
        /// changes what they report.
        /// </summary>
        public Int32 get_errnum() { return Errnum; }

        public string get_apiname() { return Apiname; }
        public string get_errmsg() { return Errmsg; }
        public Int32 Errnum;
        public string Apiname;
        public string Errmsg;
    }

    public partial class TET : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Creates the engine instance that every call goes to.
        /// </summary>
        public unsafe TET()
        {
            // The handle stays in tet until ReleaseOnDispose or ReleaseOnFinalize deletes it and
            // sets it to null.
            tet = Module1.TET_new();
        }

        /// <summary>
        /// Finalizer path: Dispose(false) reaches ReleaseOnFinalize.
        /// </summary>
        ~TET()
        {
            Dispose(false);
        }

        /// <summary>
        /// Acts only on the first call: the disposed flag turns every later call into a no-op. The
        /// null check skips the delete when no handle is held.
        /// </summary>
        unsafe void ReleaseOnDispose()
        {
            if (!this.disposed)
            {
                if (this.tet != null)
                {
                    Module1.TET_delete(this.tet);
                }

                // Clearing the pointer and setting the flag together keep a second release from
                // deleting the same handle twice.
                this.tet = null;
                this.disposed = true;
            }

        }

        /// <summary>
        /// Runs the same release steps as ReleaseOnDispose, reached from the finalizer through
        /// Dispose(false).
        /// </summary>
        unsafe void ReleaseOnFinalize()
        {
            if (!this.disposed)
            {
                if (this.tet != null)
                {
                    Module1.TET_delete(this.tet);
                }

                this.tet = null;
                this.disposed = true;
            }

        }

        public unsafe void close_document(int doc)
        {
            // Every wrapper below follows this pattern: the engine call sits in a try block whose
            // catch only rethrows a TETException, so no error is handled in this class.
            try
            {
                Module1.TET_close_document(tet, doc);
            }
            catch (TETException ex)
            {
                throw ex;
            }

        }

        public unsafe void close_page(int page)
        {
            try
            {
                Module1.TET_close_page(tet, page);
            }
            catch (TETException ex)
            {
                throw ex;
            }

        }

        public unsafe string get_apiname()
        {
            string result;
            try
            {
                // The engine's UTF-8 string is decoded into a managed string; a null pointer from
                // the engine yields null.
                sbyte* utf8str = Module1.TET_get_apiname(tet);
                result = GetUTF16Str(utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe string get_errmsg()
        {
            string result;
            try
            {
                sbyte* utf8str = Module1.TET_get_errmsg(tet);
                result = GetUTF16Str(utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe int get_errnum()
        {
            int result;
            try
            {
                // The engine's number is returned unchanged.
                result = Module1.TET_get_errnum(tet);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Returns the document handle, or -1 when the document can't be opened; the error
        /// details then tell why.
        /// </summary>
        public unsafe int open_document(string filename, string optlist)
        {
            int result;
            try
            {
                // The file name goes to the engine as UTF-16 with its byte count.
                Int32 len = 0;
                // Example: "abc" has 3 UTF-16 code units, so len becomes 6. A null or empty file
                // name yields a null pointer and leaves len at its preset 0.
                sbyte* unicodestr = GetUnMngdUnicodeStr(filename, &len);
                // A null option list reaches the engine as a null pointer.
                sbyte* utf8str = GetUnMngdUTF8Str(optlist);
                result = Module1.TET_open_document(tet, unicodestr, len, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe double pcos_get_number(int doc, string path)
        {
            double result;
            try
            {
                // The path goes to the engine as zero-terminated UTF-8 together with the document
                // handle.
                sbyte* utf8str = GetUnMngdUTF8Str(path);
                result = Module1.TET_pcos_get_number(tet, doc, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Returns -1 when the page has no more images. Otherwise returns 1 and the image is read
        /// through imageid.
        /// </summary>
        public unsafe int get_image_info(int page)
        {
            int result;
            try
            {
                // m_ii keeps this pointer until the next call, so imageid always reads the image
                // from the most recent call. A null result makes imageid return -1 as well.
                m_ii = Module1.TET_get_image_info(tet, page);
                result = (m_ii == null) ? -1 : 1;
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Returns null when the engine gives no data.
        /// </summary>
        public unsafe byte[] get_image_data(int doc, int imageid, string optlist)
        {
            byte[] result = null;
            try
            {
                // The engine writes the byte count through the address of length. The bytes are
                // then copied into a managed array of exactly that size. A non-null pointer with
                // length 0 gives an empty array rather than null.
                Int32 length = 0;
                sbyte* utf8str = GetUnMngdUTF8Str(optlist);
                sbyte* data = Module1.TET_get_image_data(tet, doc, imageid, &length, utf8str);
                if (data != null)
                {
                    result = new byte[length];
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)data, result, 0, length);
                }
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe int open_page(int doc, int pagenumber, string optlist)
        {
            int result;
            try
            {
                // The page number and UTF-8 option list go to the engine unchanged, and its result
                // is returned as is.
                sbyte* utf8str = GetUnMngdUTF8Str(optlist);
                result = Module1.TET_open_page(tet, doc, pagenumber, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe void set_option(string optlist)
        {
            try
            {
                // Only the option list is passed; nothing is returned.
                sbyte* utf8str = GetUnMngdUTF8Str(optlist);
                Module1.TET_set_option(tet, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

        }

        public unsafe int write_image_file(int doc, int imageid, string optlist)
        {
            int result;
            try
            {
                // The engine's result is returned as is.
                sbyte* utf8str = GetUnMngdUTF8Str(optlist);
                result = Module1.TET_write_image_file(tet, doc, imageid, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe int process_page(int doc, int pageno, string optlist)
        {
            int result;
            try
            {
                // The engine's result is returned as is.
                sbyte* utf8str = GetUnMngdUTF8Str(optlist);
                result = Module1.TET_process_page(tet, doc, pageno, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            return result;
        }

        public unsafe int get_color_info(int doc, int colorid, string keyword)
        {
            // m_ci is cleared first so that, if the engine call throws, colorspaceid reports -1
            // rather than the previous color's value.
            m_ci = null;
            try
            {
                sbyte* utf8str = GetUnMngdUTF8Str(keyword);
                m_ci = Module1.TET_get_color_info(tet, doc, colorid, utf8str);
            }
            catch (TETException ex)
            {
                throw ex;
            }

            // The method always returns 1 when it returns at all. Whether the engine found the
            // color shows only through colorspaceid.
            return 1;
        }

        public const Int32 CT_NORMAL = 0;
        public const Int32 CT_SEQ_START = 1;
        public const Int32 CT_SEQ_CONT = 10;
        public const Int32 CT_INSERTED = 12;
        /// <summary>
        /// The ATTR_ values are distinct powers of two, so they can be combined and tested with
        /// bitwise operators. For example, ATTR_SUB | ATTR_SHADOW is 9, and 9 &amp; ATTR_SHADOW is
        /// nonzero.
        /// </summary>
        public const Int32 ATTR_NONE = 0;
        public const Int32 ATTR_SUB = 1;
        public const Int32 ATTR_SUP = 2;
        public const Int32 ATTR_DROPCAP = 4;
        public const Int32 ATTR_SHADOW = 8;
        public const Int32 ATTR_DEHYPHENATION_PRE = 16;
        public const Int32 ATTR_DEHYPHENATION_ARTIFACT = 32;
        public const Int32 ATTR_DEHYPHENATION_POST = 64;
        public const Int32 ATTR_ARTIFACT = 256;
        public const Int32 ATTR_ANNOTATION = 512;
        public const Int32 ATTR_PATTERN = 1024;
        public const Int32 ATTR_SOFTMASK = 2048;
        /// <summary>
        /// TR_ values run consecutively from 0 to 7 and are compared as whole values, not as bit
        /// flags.
        /// </summary>
        public const Int32 TR_FILL = 0;
        public const Int32 TR_STROKE = 1;
        public const Int32 TR_FILLSTROKE = 2;
        public const Int32 TR_INVISIBLE = 3;
        public const Int32 TR_FILL_CLIP = 4;
        public const Int32 TR_STROKE_CLIP = 5;
        public const Int32 TR_FILLSTROKE_CLIP = 6;
        public const Int32 TR_CLIP = 7;
        public const Int32 IF_TIFF = 10;
        public const Int32 IF_JPEG = 20;
        public const Int32 IF_JP2 = 31;
        public const Int32 IF_JPF = 32;
        public const Int32 IF_J2K = 33;
        public const Int32 IF_JBIG2 = 50;

        /// <summary>
        /// Reads the first 32-bit field of the block that m_gi points to, or returns -1 when m_gi
        /// is null.
        /// </summary>
        public unsafe Int32 CharInfoId
        {
            get
            {
                Int32 result;
                if (m_gi != null)
                {
                    result = *(Int32*)m_gi;
                }
                else
                {
                    result = -1;
                }

                return result;
            }
        }

        /// <summary>
        /// Reads the first 32-bit field of the block from the latest get_color_info call. It
        /// returns -1 when that call gave null or threw.
        /// </summary>
        public unsafe Int32 colorspaceid
        {
            get
            {
                Int32 result;
                if (m_ci != null)
                {
                    result = *(Int32*)m_ci;
                }
                else
                {
                    result = -1;
                }

                return result;
            }
        }

        /// <summary>
        /// Reads the first 32-bit field of the block set by get_image_info. Returns -1 when that
        /// block is null.
        /// </summary>
        public unsafe Int32 imageid
        {
            get
            {
                Int32 result;
                if (m_ii != null)
                {
                    result = *(Int32*)m_ii;
                }
                else
                {
                    result = -1;
                }

                return result;
            }
        }

        /// <summary>
        /// Reads a zero-terminated UTF-8 string of the engine. A null pointer gives null.
        /// </summary>
        internal static unsafe string GetUTF16Str(sbyte* utf8str)
        {
            if (utf8str == null)
            {
                return null;
            }

            // Counts bytes up to the zero terminator, then decodes exactly that many bytes as
            // UTF-8. For example, the bytes 'h','i',0 give length 2 and the string "hi".
            int length = 0;
            while (utf8str[length] != 0)
            {
                length++;
            }

            return new string(utf8str, 0, length, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// A zero-terminated UTF-8 copy in unmanaged memory, which is not freed here. Null gives a
        /// null pointer.
        /// </summary>
        internal static unsafe sbyte* GetUnMngdUTF8Str(string s)
        {
            if (s == null)
            {
                return (sbyte*)0;
            }

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            // One extra byte is allocated for the terminator. For example, "é" encodes to 2 UTF-8
            // bytes, so 3 bytes are allocated and ptr[2] is set to 0. An empty string gives a
            // 1-byte buffer holding only the terminator, not a null pointer.
            sbyte* ptr = (sbyte*)System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes.Length + 1);
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, (IntPtr)ptr, bytes.Length);
            ptr[bytes.Length] = 0;
            return ptr;
        }

        /// <summary>
        /// Returns a BSTR copy of s and writes its byte count, two per UTF-16 code unit, to *lenP.
        /// Null or empty input returns a null pointer and leaves *lenP untouched, so the caller
        /// must preset it, as open_document does with 0.
        /// </summary>
        unsafe sbyte* GetUnMngdUnicodeStr(string s, Int32* lenP)
        {
            sbyte* ptr = (sbyte*)0;
            int length = 0;
            sbyte* result;
            if (s == null)
            {
                result = (sbyte*)0;
            }
            else
            {
                if (s.Length == 0)
                {
                    result = (sbyte*)0;
                }
                else
                {
                    IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(s);
                    ptr = (sbyte*)bstr.ToPointer();
                    // If the BSTR allocation yields null, length stays 0 and *lenP becomes 0.
                    if (ptr != null)
                    {
                        length = s.Length;
                    }

                    *lenP = length * 2;
                    result = ptr;
                }
            }

            return result;
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // disposing is true only on the path from Dispose(); either branch runs the same
            // guarded release.
            if (disposing)
            {
                ReleaseOnDispose();
            }
            else
            {
                ReleaseOnFinalize();
            }
        }

        public void Dispose()
        {
            // The handle is released immediately. SuppressFinalize then keeps the finalizer from
            // running Dispose(false) later.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Engine handle passed as the first argument to every Module1 call; null after release.
        /// </summary>
        unsafe TET_s* tet;
        /// <summary>
        /// Pointers returned by the engine; each property reads the first Int32 of its block, or -1
        /// when the pointer is null.
        /// </summary>
        unsafe TET_color_info* m_ci;
        unsafe TET_char_info* m_gi;
        unsafe TET_image_info* m_ii;
        /// <summary>
        /// Set once by the first release and never cleared, so a later Dispose or finalizer run
        /// does nothing.
        /// </summary>
        bool disposed;
    }
}
