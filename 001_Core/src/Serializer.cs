/*
 * Converts objects to and from BinaryFormatter byte arrays, with Base64 string wrappers and async
 * wrappers layered on top. The Base64 methods convert the text and then call the byte-array
 * methods. The async methods run the same synchronous method inside a started task.
 * Deserialization casts the formatter's result to T.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Core
{
    public static class Serializer
    {
        /// <param name="serializedType"> Сериализованный объект в Base64 формате </param>
        public static T BinaryDeserializeObjectFromBase64<T>(string serializedType)
        {
            // Invalid Base64 text throws FormatException here, before any deserialization.
            return (BinaryDeserializeObject<T>(Convert.FromBase64String(serializedType)));
        }

        /// <summary>
        /// Serialises type object into a binary format [ASYNC].
        /// </summary>
        public static async Task<byte[]> BinarySerializeObjectAsync(object objectToSerialize)
        {
            // The task is created cold, so Start is required to schedule it on the current task
            // scheduler. Without it the await would never complete.
            var task = new Task<byte[]>(() => BinarySerializeObject(objectToSerialize));
            task.Start();
            return await task;
        }

        /// <summary>
        /// Serialises type object into a binary format.
        /// </summary>
        public static byte[] BinarySerializeObject(object objectToSerialize)
        {
            if (objectToSerialize == null)
            {
                // Null is rejected up front, so the formatter never receives it.
                throw new ArgumentNullException(nameof(objectToSerialize));
            }
            using (var memoryStream = new MemoryStream())
            {
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()
                    .Serialize(memoryStream, objectToSerialize);
                // ToArray copies only the bytes written, not the stream's unused buffer capacity.
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes a binary serialized type [ASYNC]
        /// </summary>
        public static async Task<T> BinaryDeserializeObjectAsync<T>(byte[] serializedType)
        {
            var task = new Task<T>(() => BinaryDeserializeObject<T>(serializedType));
            task.Start();
            return await task;
        }

        public static string BinarySerializeObjectToBase64(object deserializedType)
        {
            return (Convert.ToBase64String(BinarySerializeObject(deserializedType)));
        }

        /// <summary>
        /// Deserializes a stream serialized type.
        /// </summary>
        public static T BinaryDeserializeObject<T>(byte[] serializedType)
        {
            if (serializedType == null)
            {
                throw new ArgumentNullException(nameof(serializedType));
            }
            // An empty array cannot hold a serialized graph, so it is rejected. The parameter name
            // is passed as the exception message, not as ParamName.
            if (serializedType.Length.Equals(0))
            {
                throw new ArgumentException(nameof(serializedType));
            }
            using (var memoryStream = new MemoryStream(serializedType))
            {
                // If the deserialized object is not a T, the cast throws InvalidCastException.
                return
                    (T)
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize
                        (memoryStream);
            }
        }
    }
}
