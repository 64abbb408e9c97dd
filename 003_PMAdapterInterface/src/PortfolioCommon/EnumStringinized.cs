using System;

namespace PortfolioCommon {
  //вспомогательные классы и утилиты для enum-а
  //используется как помощник при заполнении массива стр
  //элементов enum-a
  public class EnumStringinized<T> {
    /// <summary>
    /// Names must be listed in the order Enum.GetValues returns T's values, so that a position from
    /// GetIndex points at the matching name.
    /// </summary>
    private readonly string[] names;
    public EnumStringinized(params string[] _names) {
      names = _names;
    }
    public static implicit operator string[](EnumStringinized<T> v) {
      return v.names;
    }
    //по скольку все строчки описания здесь, то строки и значения enum-a идут строго
    //в одном порядке - поэтому можно не делать словарь (в котором тоже нет особого
    //смысла) а применить просто позицию
    public int GetIndex(T value) {
      // Enum.GetValues orders members by their underlying value, not by where they are declared. A
      // value that is not a declared member gives -1.
      return Array.IndexOf(Enum.GetValues(value.GetType()), value);
    }
    //копко для проивольных значений (чаще всего byte) возможно переполнение (не ловим и при
    //размере массива и значении индекса значение будут браться от одного вместо реальных
    public T GetValueByIndex(int value) {
      return EnumUtils.GetValueByIndex<T>(value);
    }
  } //EnumStringinized

  public static class EnumUtils {
    public static int GetIndex<T>(T value) {
      return Array.IndexOf(Enum.GetValues(value.GetType()), value);
    }
    public static T GetValueByIndex<T>(int value) {
      // An index outside 0..count-1 throws IndexOutOfRangeException.
      return ((T[])Enum.GetValues(typeof(T)))[value];
    }
  } //EnumUtils
} //namespace PortfolioCommon
