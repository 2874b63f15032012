/*
 * Turns single values into byte arrays whose first byte is a type marker, and turns those arrays
 * back into values. Encode picks an overload by runtime type, and each overload writes its payload
 * after the marker. Integers are written high byte first by GetBytes and read back by ToInt and
 * ToLong. Decode dispatches on the marker to the matching DecodeX method. Serialize extends this
 * to any object, falling back to XML or binary serialization under their own markers, and
 * Deserialize reverses it through Decode. A second group of methods builds and reads a 64-byte
 * chunk header and works out how a block splits into pages.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Implements a customized serialization technique, which
    /// preserves the type info. Currently, it supports serializing the following,
    /// - bool
    /// - byte
    /// - short
    /// - int
    /// - char
    /// - long
    /// - double
    /// - float
    /// - string
    /// - StringBuilder
    /// - DateTime
    /// </summary>
    public static class NativeSerializationHandler
    {
        #region Markers Definitions
        /// <summary>
        /// Each marker is the first byte of an encoded value and is what Decode dispatches on. The
        /// values must stay distinct, and changing one makes data written earlier decode as another
        /// type or as null.
        /// </summary>
        public const byte ByteMarker = 1;
        public const byte BoolMarker = 2;
        public const byte Int32Marker = 3;
        public const byte Int64Marker = 4;
        public const byte CharMarker = 5;
        public const byte StringMarker = 6;
        public const byte StringBuilderMarker = 7;
        public const byte SingleMarker = 8;
        public const byte Int16Marker = 9;
        public const byte DoubleMarker = 10;
        public const byte DateTimeMarker = 11;
        /// <summary>
        /// Encode never writes this marker or the next one; only Serialize produces them, for
        /// objects outside the natively handled types.
        /// </summary>
        public const byte BinarySerializedMarker = 12;
        public const byte XmlSerializationMarker = 13;
        #endregion
        /// <summary>
        /// Names the same types that Encode(object) has branches for. Serialize relies on it to
        /// choose native encoding, so a type added here without a branch in Encode would serialize
        /// to null.
        /// </summary>
        public static bool IsHandled(object value)
        {
            if (value is bool || value is byte || value is string || value is char ||
                value is StringBuilder || value is short || value is long || value is double ||
                value is float || value is DateTime || value is int)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Encodes the specified value to a array of bytes,
        /// ensuring that the type info is indeed saved.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] Encode(object value)
        {
            // A null value gives an empty array, which Decode maps back to null. This differs from
            // an unsupported type, which gives null at the end of this method.
            if (value == null)
                return new byte[0];

            if (value is bool)
                return Encode((bool)value);
            if (value is int)
                return Encode((int)value);
            if (value is char)
                return Encode((char)value);
            if (value is byte)
                return Encode((byte)value);
            if (value is short)
                return Encode((short)value);
            if (value is long)
                return Encode((long)value);
            if (value is double)
                return Encode((double)value);
            if (value is float)
                return Encode((float)value);

            // String and StringBuilder are reference types, so they are tested with as and a null
            // check instead of is plus a cast.
            var s = value as string;
            if (s != null)
                return Encode(s);

            var builder = value as StringBuilder;
            if (builder != null)
                return Encode(builder);
            if (value is DateTime)
                return Encode((DateTime)value);

            // Unsupported types yield null rather than an empty array. Serialize only calls this
            // after IsHandled has accepted the value.
            return null;
        }

        public static byte[] Encode(DateTime value)
        {
            // Only the ticks are stored, in the 9-byte long layout, so DecodeDate returns a
            // DateTime whose Kind is Unspecified. GetBytes leaves index 0 free for the marker.
            byte[] bytes = GetBytes(value.Ticks);
            bytes[0] = DateTimeMarker;
            return bytes;
        }

        public static byte[] Encode(bool value)
        {
            // The result is always two bytes: the marker, then 1 for true or 0 for false.
            byte[] bytes = new byte[2];
            bytes[0] = BoolMarker;
            if (value)
            {
                bytes[1] = (byte)1;
            }
            else
            {
                bytes[1] = (byte)0;
            }
            return bytes;
        }
        public static byte[] Encode(int value)
        {
            // For example, 258 gives [0,0,0,1,2] from GetBytes, and setting the marker makes it
            // [3,0,0,1,2].
            byte[] bytes = GetBytes(value);
            bytes[0] = Int32Marker;
            return bytes;
        }
        public static byte[] Encode(char value)
        {
            // A char is widened through short to int, so 'A' (65) becomes [5,0,0,0,65].
            // DecodeCharacter reads it back through DecodeInteger.
            byte[] bytes = Encode((short)value);
            bytes[0] = CharMarker;
            return bytes;
        }
        public static byte[] Encode(string value)
        {
            // A null string gets the same one-byte form as an empty string, so Decode gives it
            // back as an empty string.
            if (value == null)
                return new byte[] { StringMarker };

            // No length is stored: the decoder takes every byte after the marker, so the array
            // must hold this one value only.
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            byte[] rv = new byte[bytes.Length + 1];
            rv[0] = StringMarker;
            Array.Copy(bytes, 0, rv, 1, bytes.Length);
            return rv;
        }

        public static byte[] Encode(byte value)
        {
            return new byte[] { ByteMarker, value };
        }
        public static byte[] Encode(StringBuilder value)
        {
            // A null builder is encoded as the marker alone, which DecodeStringBuilder turns into
            // an empty StringBuilder.
            if (value == null)
                return new[] { StringBuilderMarker };
            // Reuses the string layout and only swaps the marker byte.
            byte[] bytes = Encode(value.ToString());
            bytes[0] = StringBuilderMarker;
            return bytes;
        }
        public static byte[] Encode(short value)
        {
            // The short is sign-extended to int, so -1 becomes [9,255,255,255,255]. DecodeShort
            // reads it as an int and truncates it back to -1.
            byte[] bytes = Encode((int)value);
            bytes[0] = Int16Marker;
            return bytes;
        }
        public static byte[] Encode(long value)
        {
            byte[] bytes = GetBytes(value);
            bytes[0] = Int64Marker;
            return bytes;
        }
        public static byte[] Encode(double value)
        {
            // BitConverter writes in the machine's byte order, unlike the hand-built integer
            // layout. The result is 9 bytes here and 5 for float.
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] rv = new byte[bytes.Length + 1];
            rv[0] = DoubleMarker;
            Array.Copy(bytes, 0, rv, 1, bytes.Length);
            return rv;
        }
        public static byte[] Encode(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] rv = new byte[bytes.Length + 1];
            rv[0] = SingleMarker;
            Array.Copy(bytes, 0, rv, 1, bytes.Length);
            return rv;
        }
        /// <summary>
        /// Returns 9 bytes: index 0 is left zero for the caller to overwrite with a marker, and
        /// indexes 1 to 8 hold the value most significant byte first. For example, 1L gives
        /// [0,0,0,0,0,0,0,0,1].
        /// </summary>
        public static byte[] GetBytes(long value)
        {
            var b8 = (byte)((value >> 56) & 0xFF);
            var b7 = (byte)((value >> 48) & 0xFF);
            var b6 = (byte)((value >> 40) & 0xFF);
            var b5 = (byte)((value >> 32) & 0xFF);
            var b4 = (byte)((value >> 24) & 0xFF);
            var b3 = (byte)((value >> 16) & 0xFF);
            var b2 = (byte)((value >> 8) & 0xFF);
            var b1 = (byte)(value & 0xFF);
            byte[] bytes = new byte[9];
            bytes[1] = b8;
            bytes[2] = b7;
            bytes[3] = b6;
            bytes[4] = b5;
            bytes[5] = b4;
            bytes[6] = b3;
            bytes[7] = b2;
            bytes[8] = b1;
            return bytes;
        }

        /// <summary>
        /// Uses the same layout over 5 bytes. Serialize also calls it for long type-name lengths,
        /// where the zero at index 0 is what tells DecodeXmlSerialized to use the long form.
        /// </summary>
        public static byte[] GetBytes(int value)
        {
            var b4 = (byte)((value >> 24) & 0xFF);
            var b3 = (byte)((value >> 16) & 0xFF);
            var b2 = (byte)((value >> 8) & 0xFF);
            var b1 = (byte)(value & 0xFF);
            byte[] bytes = new byte[5];
            bytes[1] = b4;
            bytes[2] = b3;
            bytes[3] = b2;
            bytes[4] = b1;
            return bytes;
        }
        /// <summary>
        /// Decodes the byte array to object (preserves the type info)
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static object Decode(byte[] bytes)
        {
            // An empty array stands for null, matching what Encode and Serialize write for a null
            // value.
            if (bytes == null || bytes.Length == 0)
                return null;

            if (bytes[0] == BoolMarker)
                return DecodeBool(bytes);
            if (bytes[0] == Int32Marker)
                return DecodeInteger(bytes);
            if (bytes[0] == StringMarker)
                return DecodeString(bytes);
            if (bytes[0] == CharMarker)
                return DecodeCharacter(bytes);
            if (bytes[0] == ByteMarker)
                return DecodeByte(bytes);
            if (bytes[0] == StringBuilderMarker)
                return DecodeStringBuilder(bytes);
            if (bytes[0] == Int16Marker)
                return DecodeShort(bytes);
            if (bytes[0] == Int64Marker)
                return DecodeLong(bytes);
            if (bytes[0] == DoubleMarker)
                return DecodeDouble(bytes);
            if (bytes[0] == SingleMarker)
                return DecodeFloat(bytes);
            if (bytes[0] == DateTimeMarker)
                return DecodeDate(bytes);
            // These two markers are produced only by Serialize.
            if (bytes[0] == BinarySerializedMarker)
                return DecodeBinarySerialized(bytes);
            if (bytes[0] == XmlSerializationMarker)
                return DecodeXmlSerialized(bytes);
            // An unrecognised marker yields null rather than an exception.
            return null;
        }

        public static DateTime DecodeDate(byte[] bytes)
        {
            return new DateTime(ToLong(bytes));
        }

        public static bool DecodeBool(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            // Any byte other than 1 reads as false. The array needs at least two bytes or the
            // index throws.
            bool value = bytes[1] == 1;
            return value;
        }

        public static int DecodeInteger(byte[] bytes)
        {
            return ToInt(bytes);
        }

        public static string DecodeString(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // Decodes everything from index 1 to the end, so a marker-only array yields an empty
            // string.
            return Encoding.UTF8.GetString(bytes, 1, bytes.Length - 1);
        }

        public static char DecodeCharacter(byte[] bytes)
        {
            // Chars and shorts are stored in the int layout, so the cast truncates the 32-bit
            // result back to the narrower type.
            return (char)DecodeInteger(bytes);
        }

        public static byte DecodeByte(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            byte value = bytes[1];
            return value;
        }

        public static StringBuilder DecodeStringBuilder(byte[] bytes)
        {
            return new StringBuilder(DecodeString(bytes));
        }

        public static short DecodeShort(byte[] bytes)
        {
            return (short)DecodeInteger(bytes);
        }

        public static long DecodeLong(byte[] bytes)
        {
            return ToLong(bytes);
        }
        public static double DecodeDouble(byte[] bytes)
        {
            // Reads 8 bytes from index 1 in the machine's byte order, matching what Encode(double)
            // wrote on a machine with the same order.
            return BitConverter.ToDouble(bytes, 1);
        }
        public static float DecodeFloat(byte[] bytes)
        {
            return BitConverter.ToSingle(bytes, 1);
        }
        public static int ToInt(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            // Skips the marker at index 0 and needs at least 5 bytes. For example, [3,0,0,1,2]
            // gives 0x00000102 = 258.
            return ((bytes[4] & 0xFF) |
                    ((bytes[3] & 0xFF) << 8) |
                    ((bytes[2] & 0xFF) << 16) |
                    ((bytes[1] & 0xFF) << 24));
        }
        public static long ToLong(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            // Masking with 0xFFL makes each operand a long before shifting. With an int operand,
            // shifts of 32 or more would use the shift count mod 32 and land in the wrong bits.
            return ((bytes[8] & 0xFFL) |
                    ((bytes[7] & 0xFFL) << 8) |
                    ((bytes[6] & 0xFFL) << 16) |
                    ((bytes[5] & 0xFFL) << 24) |
                    ((bytes[4] & 0xFFL) << 32) |
                    ((bytes[3] & 0xFFL) << 40) | ((bytes[2] & 0xFFL) << 48) | ((bytes[1] & 0xFFL) << 56));
        }
 
        /// <summary>
        /// Marks the start of a chunk header. Its length must equal HEADER_SIGN_SIZE, because
        /// EncodeHeader and DecodeHeader both copy exactly that many bytes.
        /// </summary>
        private static byte[] HEADER_SIGN = new byte[] { 0x12, 0x34, 0xF3, 216, 177, 242, 69, 243, 216, 210, 229, 52, 82, 210, 195, 255, 52 };
        /// <summary>
        /// Only the first 32 bytes are used: 17 signature bytes plus three 5-byte encoded ints. The
        /// rest is zero padding.
        /// </summary>
        public const int HEADER_SIZE = 64;
        private const int HEADER_SIGN_SIZE = 17;

        /// <summary>
        /// Creates chunk marker header.
        /// </summary>
        /// <param name="count">Stats on how many chunks total there are.</param>
        /// <param name="length">Length of the block data.</param>
        /// <param name="lastChunkLength">Length of the last chunk.</param>
        /// <returns>Encoded Binary Marker Header.</returns>
        public static byte[] EncodeHeader(int count, int length, int lastChunkLength)
        {
            byte[] bytes = new byte[HEADER_SIZE];
            int index = 0;
            // The signature occupies bytes 0 to 16, and the fields start at index 17.
            Array.Copy(HEADER_SIGN, 0, bytes, 0, HEADER_SIGN_SIZE);
            index += HEADER_SIGN_SIZE;

            // Each Encode(int) result is 5 bytes, so index moves from 17 to 22, then 27, then 32.
            byte[] temp = Encode(count);
            Array.Copy(temp, 0, bytes, index, temp.Length);
            index += temp.Length;

            temp = Encode(length);
            Array.Copy(temp, 0, bytes, index, temp.Length);
            index += temp.Length;

            temp = Encode(lastChunkLength);
            Array.Copy(temp, 0, bytes, index, temp.Length);
            index += temp.Length;

            // Zeroes bytes 32 to 63, so the padding after the three fields is always zero.
            Array.Clear(bytes, index, HEADER_SIZE - index);
            return bytes;
        }
        /// <summary>
        /// Decodes 64 byte chunk marker header.
        /// </summary>
        /// <param name="buffer">Header buffer containing encoded values.</param>
        /// <param name="count">Decoded Count (stats on how many chunks total there are).</param>
        /// <param name="length">Decoded Length (length of block data).</param>
        /// <param name="lastChunkLength">Decoded lastChunkLength.</param>
        /// <returns>True if Marker was found.</returns>
        public static bool DecodeHeader(ref byte[] buffer, out int count, out int length, out int lastChunkLength)
        {
            bool foundHeader = false;
            count = 0;
            length = 0;
            lastChunkLength = 0;

            // Compares the MD5 digest of the buffer's first 17 bytes with the digest of the
            // signature and treats equal digests as a match. The buffer must hold at least 17
            // bytes or Array.Copy throws.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] markerHash = md5.ComputeHash(NativeSerializationHandler.HEADER_SIGN);

            byte[] header = new byte[NativeSerializationHandler.HEADER_SIGN_SIZE];
            Array.Copy(buffer, 0, header, 0, NativeSerializationHandler.HEADER_SIGN_SIZE);
            byte[] bufferHash = md5.ComputeHash(header);
            if (markerHash.Length == bufferHash.Length)
            {
                int i = 0;
                // Stops at the first differing digest byte, so i reaches the full length only when
                // every byte matches.
                while ((i < markerHash.Length) && (markerHash[i] == bufferHash[i]))
                {
                    i++;
                }

                if (i == markerHash.Length)
                {
                    foundHeader = true;
                }
            }
            if (foundHeader)
            {
                //Header Found
                int index = HEADER_SIGN_SIZE;

                // The temp array is reused, and each copy overwrites all five bytes. The buffer
                // must hold at least 32 bytes. Each field must carry Int32Marker, otherwise Decode
                // returns another type or null and the int cast throws.
                byte[] temp = new byte[5];
                Array.Copy(buffer, index, temp, 0, temp.Length);
                index += temp.Length;
                count = (int)NativeSerializationHandler.Decode(temp);

                Array.Copy(buffer, index, temp, 0, temp.Length);
                index += temp.Length;
                length = (int)NativeSerializationHandler.Decode(temp);

                Array.Copy(buffer, index, temp, 0, temp.Length);
                index += temp.Length;
                lastChunkLength = (int)NativeSerializationHandler.Decode(temp);
            }

            return foundHeader;
        }

        /// <summary>
        /// Get page stats for auto-chunking logic.
        /// </summary>
        /// <param name="length">Length of block data snapshot.</param>
        /// <param name="maxSize">Maximum size of each page.</param>
        /// <param name="count">Count of pages.</param>
        /// <param name="lastChunkLength">Last Chunk length.</param>
        public static void GetDataStats(int length, int maxSize, out int count, out int lastChunkLength)
        {
            count = 0;
            lastChunkLength = 0;

            // Rejects a zero page size before it is used as a divisor. A zero length then returns
            // with both outputs still 0.
            if (maxSize == 0)
            {
                throw new ArgumentException("Page size can not be 0.");
            }
            if (length == 0)
            {
                return;
            }

            // For example, length 10 with maxSize 4 gives ceil(2.5) = 3 pages and a last chunk of
            // 10 - 2*4 = 2. Length 8 gives 2 pages and a last chunk of 4.
            count = (int)Math.Ceiling((double)length / maxSize);
            if (count > 0)
            {
                lastChunkLength = length - ((count - 1) * maxSize);
            }
        }

        /// <summary>
        /// Serializes the value: handled types are encoded natively,
        /// IXmlSerializable objects as XML and all others with binary serialization.
        /// </summary>
        /// <param name="valueField"></param>
        /// <returns></returns>
        public static byte[] Serialize(object valueField)
        {
            // A null value gives an empty array, which Deserialize maps back to null.
            if (valueField == null)
            {
                return new byte[0];
            }
            else if (IsHandled(valueField))
            {
                if (valueField != null)
                {
                    return NativeSerializationHandler.Encode(valueField);
                }
                else
                {
                    return new byte[0];
                }
            }
            else
            {
                if (valueField is IXmlSerializable && valueField != null)
                {
                    // The layout is [13][type-name length][UTF-8 assembly-qualified type name][XML
                    // bytes]. The length takes one byte, or for names over 255 bytes the 5-byte
                    // GetBytes form with its leading zero.
                    var ser = new XmlSerializer(valueField.GetType());
                    MemoryStream ms = new MemoryStream();
                    ser.Serialize(ms, valueField);
                    byte[] bytes = ms.ToArray();
                    Type t = valueField.GetType();
                    // The assembly-qualified name is stored so that Type.GetType can resolve the
                    // type while decoding.
                    byte[] typeInfo = Encoding.UTF8.GetBytes(t.AssemblyQualifiedName);
                    // a type name longer than a byte can count: a zero byte, then its length in four bytes
                    byte[] typeLength = typeInfo.Length > byte.MaxValue ? GetBytes(typeInfo.Length) : new[] { (byte)typeInfo.Length };
                    // For example, a 40-byte name gives 1 + 1 + 40 + XML length. A 300-byte name
                    // gives 1 + 5 + 300 + XML length, with the length bytes [0,0,0,1,44].
                    byte[] rval = new byte[bytes.Length + 1 + typeInfo.Length + typeLength.Length];
                    rval[0] = XmlSerializationMarker;
                    Array.Copy(typeLength, 0, rval, 1, typeLength.Length);

                    Array.Copy(typeInfo, 0, rval, 1 + typeLength.Length, typeInfo.Length);
                    Array.Copy(bytes, 0, rval, 1 + typeLength.Length + typeInfo.Length, bytes.Length);
                    return rval;
                }
                else
                {
                    MemoryStream ms = new MemoryStream();
                    // Everything after the marker is the formatter's output. BinaryFormatter
                    // throws a SerializationException for a type that is not marked serializable.
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(ms, valueField);
                    byte[] bytes = ms.ToArray();
                    byte[] rval = new byte[bytes.Length + 1];
                    rval[0] = BinarySerializedMarker;
                    Array.Copy(bytes, 0, rval, 1, bytes.Length);
                    return rval;
                }
            }
        }

        /// <summary>
        /// Decode a class serialized as a byte array
        /// </summary>
        /// <param name="bytes">encoded binary data</param>
        /// <returns></returns>
        public static object DecodeBinarySerialized(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // Strips the marker byte so the formatter sees only its own output.
            byte[] ser = new byte[bytes.Length - 1];
            Array.Copy(bytes, 1, ser, 0, bytes.Length - 1);
            MemoryStream ms = new MemoryStream(ser);
            return new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(ms);
        }

        /// <summary>
        /// Decode a class serialized as XML into a byte array
        /// </summary>
        /// <param name="bytes">encoded xml data</param>
        /// <returns></returns>
        public static object DecodeXmlSerialized(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // a zero length byte: the type name's length follows in four bytes, as Serialize writes it
            int typeStart = 2;
            // The short form stores the length in a single byte at index 1, so the name starts at
            // index 2.
            int typeLength = bytes[1];
            if (typeLength == 0)
            {
                byte[] temp = new byte[5];
                Array.Copy(bytes, 1, temp, 0, temp.Length);
                // ToInt skips temp[0] (the zero flag) and reads bytes 2 to 5 of the input, so the
                // name starts at index 6.
                typeLength = ToInt(temp);
                typeStart = 1 + temp.Length;
            }
            byte[] typeInfo = new byte[typeLength];
            Array.Copy(bytes, typeStart, typeInfo, 0, typeInfo.Length);
            string type = Encoding.UTF8.GetString(typeInfo);
            // Everything after the type name is the XML document.
            byte[] ser = new byte[bytes.Length - typeStart - typeInfo.Length];
            Array.Copy(bytes, typeStart + typeInfo.Length, ser, 0, ser.Length);
            MemoryStream ms = new MemoryStream(ser);
            // Passing true makes GetType throw when the name cannot be resolved, instead of
            // returning null.
            Type serializedType = Type.GetType(type, true);
            // only what Serialize writes as XML: a type that writes itself as XML
            if (!typeof(IXmlSerializable).IsAssignableFrom(serializedType))
            {
                throw new InvalidOperationException(string.Format("Type '{0}' is not XML serializable.", type));
            }
            XmlSerializer xs = new XmlSerializer(serializedType);
            return xs.Deserialize(ms);
        }

        /// <summary>
        /// Deserializes an object encoded by <see cref="Serialize"/>.
        /// Returns null when <code>serializedBytes</code> is null, empty or carries an unknown marker.
        /// </summary>
        /// <param name="serializedBytes"></param>
        /// <returns></returns>
        public static object Deserialize(byte[] serializedBytes)
        {
            // Decode handles both native encodings and the two Serialize fallbacks, so any array
            // written by Encode or Serialize can be read here.
            return NativeSerializationHandler.Decode(serializedBytes);
        }
    }
}
