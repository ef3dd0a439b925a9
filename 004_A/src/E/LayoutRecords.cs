/*
 * Holds immutable records that pair an element and a data object with six double values, each
 * returned unchanged by its own getter. Nothing is validated: nulls and any doubles, including
 * NaN, are stored as given, and no member can change after construction.
 */
namespace E {
  internal static class LayoutRecords {
    internal sealed class Record {
      private readonly HSN element;
      private readonly HBk data;
      private readonly double value1;
      private readonly double value2;
      private readonly double value3;
      private readonly double value4;
      private readonly double value5;
      private readonly double value6;

      /// <summary>
      /// All eight arguments go into readonly fields in order; value1 through value6 come back from
      /// GetValue1 through GetValue6.
      /// </summary>
      public Record(HBe element, HBk data, double value1, double value2, double value3,
          double value4, double value5, double value6) {
        this.element = element;
        this.data = data;
        this.value1 = value1;
        this.value2 = value2;
        this.value3 = value3;
        this.value4 = value4;
        this.value5 = value5;
        this.value6 = value6;
      }

      public HSN GetElement() {
        return element;
      }

      public HBk GetData() {
        return data;
      }

      public double GetValue4() {
        return value4;
      }

      public double GetValue5() {
        return value5;
      }

      public double GetValue6() {
        return value6;
      }

      public double GetValue1() {
        return value1;
      }

      public double GetValue2() {
        return value2;
      }

      public double GetValue3() {
        return value3;
      }
    }
  }
}
