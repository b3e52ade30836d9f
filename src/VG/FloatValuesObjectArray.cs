namespace VG
{
    /// <summary>
    /// A growable list of objects stored as packed floats, getObjectSize() floats per object, so
    /// single components can be changed in place.
    /// </summary>
    public class FloatValuesObjectArray<T>
    {
        /// <summary>
        /// Packs one object into floats and back.
        /// </summary>
        public interface Serializer
        {
            T fromArray(float[] array, int index);
            int getObjectSize();
            void initObjectBufferIfNeed();
            void toArray(T obj, float[] array, int index);
        }

        private const int INITIAL_CAPACITY = 16;

        private Serializer mSerializer;
        private int mObjectSize;
        private float[] mValues;
        private int mCount;

        public FloatValuesObjectArray(Serializer serializer)
        {
            mSerializer = serializer;
            mObjectSize = serializer.getObjectSize();
            mSerializer.initObjectBufferIfNeed();
            mValues = new float[mObjectSize * INITIAL_CAPACITY];
        }

        public int size()
        {
            return mCount;
        }

        public void clear()
        {
            mCount = 0;
        }

        public void add(T obj)
        {
            if ((mCount + 1) * mObjectSize > mValues.Length)
            {
                System.Array.Resize(ref mValues, mValues.Length * 2);
            }
            mSerializer.toArray(obj, mValues, mCount * mObjectSize);
            mCount++;
        }

        /// <summary>
        /// The object comes from the serializer, which may reuse it for later calls.
        /// </summary>
        public T get(int index)
        {
            return mSerializer.fromArray(mValues, index * mObjectSize);
        }

        /// <summary>
        /// Adds delta to component of object index; the index is not checked against size().
        /// </summary>
        public void accumulateComponentNocheck(int index, int component, float delta)
        {
            mValues[index * mObjectSize + component] += delta;
        }

        /// <summary>
        /// Writes component of object index; the index is not checked against size().
        /// </summary>
        public void setComponentNoCheck(int index, int component, float value)
        {
            mValues[index * mObjectSize + component] = value;
        }
    }
}
