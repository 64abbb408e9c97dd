/*
 * Mutable pair of two values, both starting at their type defaults; Pair<T> uses one type for
 * both.
 */
namespace PortfolioCommon {
  public class Pair<T1, T2> {
    private T1 first;
    public T1 First {
      get { return first; }
      set { first = value; }
    }
    private T2 second;
    public T2 Second {
      get { return second; }
      set { second = value; }
    }
  } //Pair
  public class Pair<T>: Pair<T, T> {} //Pair

} //namespace PortfolioCommon
