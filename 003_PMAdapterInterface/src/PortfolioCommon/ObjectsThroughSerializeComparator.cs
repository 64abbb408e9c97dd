using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace PortfolioCommon {
  //реализует порожденное механизмом серлиализации (binary) сравнение объектов
  //объект берется в конструкторе, а метод IsChanged(<другой объект>)
  //показывает равны ли объекты по их сериализованному состоянию
  public sealed class ObjectsThroughSerializeComparator {
    private readonly object m_Obj;
    /// <summary>
    /// This is a snapshot taken once in the constructor. The object and everything it references
    /// must be serializable by BinaryFormatter, or the constructor throws.
    /// </summary>
    private readonly byte[] m_serialized_data;
    private static bool is_equal(byte[] _left, byte[] _right) {
      // Arrays of different length count as unequal without scanning them.
      if (_left.Length != _right.Length)
        return false;
      for (int i = 0; i < _left.Length; i++) {
        if (_left[i] != _right[i])
          return false;
      }
      return true;
    }

    public ObjectsThroughSerializeComparator(object _obj) {
      m_Obj = _obj;
      m_serialized_data = serialize(m_Obj);
    }
    //сравнивает по сериализованным данным переданный объект и сохраненный в конструкторе
    public bool IsChanged(object _obj) {
      byte[] now = serialize(_obj);
      return !is_equal(now, m_serialized_data);
    } //IsChanged
    //в качестве объекта для сравнения берется сохраненный
    public bool Changed {
      // This serializes the stored object again, so it reports changes made to that same object
      // since construction.
      get { return IsChanged(m_Obj); }
    } //Changed
    private static byte[] serialize(object _obj) {
      MemoryStream stream = new MemoryStream();
      BinaryFormatter f = new BinaryFormatter();
      f.Serialize(stream, _obj);
      return stream.GetBuffer();
    } //serialize
  } //ObjectsThroughSerializeComparator
} //namespace PortfolioCommon
