namespace PowerLanguage
{
    using System;

   /// <summary>
   /// Value type whose equality covers all five public fields. A default(DataRequest) has
   /// ToAlwaysIsNow false, while the constructor always sets it to true.
   /// </summary>
   public struct DataRequest
   {
        #region Public Members

        public DataRequestType RequestType;

        public int Count;

        public DateTime From;

        public DateTime To;

        /// <summary>
        /// Stays false in default(DataRequest) or when fields are assigned directly. Only the
        /// constructor and the Create methods set it to true.
        /// </summary>
        public Boolean ToAlwaysIsNow;

        #endregion

        #region Overrides of Object

        /// <summary>
        /// Индикатор равенства структур <see cref="DataRequest"/>.
        /// </summary>
        /// <param name="other">Проверяемая на равенство инстанция.</param>
        /// <returns>
        /// true - при равенстве, иначе - false.
        /// </returns>
        public Boolean Equals(DataRequest other)
        {
            // Every field takes part, ToAlwaysIsNow included. Two requests that differ only in
            // that flag are unequal, so a field added here must also be mixed into GetHashCode.
            return RequestType.Equals(other.RequestType) && Count == other.Count && From.Equals(other.From) && To.Equals(other.To) && ToAlwaysIsNow.Equals(other.ToAlwaysIsNow);
        }

        /// <summary>
        /// Индикатор равенства структур <see cref="DataRequest"/>.
        /// </summary>
        /// <param name="obj">Проверяемая на равенство инстанция.</param>
        /// <returns>
        /// true - при равенстве, иначе - false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A null obj gives false. Any object other than a boxed DataRequest also gives false.
            if (ReferenceEquals(null, obj)) return false;
            return obj is DataRequest && Equals((DataRequest)obj);
        }
 
        /// <summary>
        /// Хэш-код <see cref="DataRequest"/>.
        /// </summary>
        /// <returns>
        /// Хэш-код <see cref="DataRequest"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing when
            // the build is compiled with overflow checking on.
            unchecked
            {
                int hashCode = RequestType.GetHashCode();
                hashCode = (hashCode * 397) ^ Count;
                hashCode = (hashCode * 397) ^ From.GetHashCode();
                hashCode = (hashCode * 397) ^ To.GetHashCode();
                hashCode = (hashCode * 397) ^ ToAlwaysIsNow.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Индикатор равенства структур <see cref="DataRequest"/>.
        /// </summary>
        /// <param name="left">Левая структура.</param>
        /// <param name="right">Правая структура.</param>
        /// <returns>
        /// true - при равенстве, иначе - false.
        /// </returns>
        public static Boolean operator ==(DataRequest left, DataRequest right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Индикатор неравенства структур <see cref="DataRequest"/>.
        /// </summary>
        /// <param name="left">Левая структура.</param>
        /// <param name="right">Правая структура.</param>
        /// <returns>
        /// true - при НЕравенстве, иначе - false.
        /// </returns>
        public static Boolean operator !=(DataRequest left, DataRequest right)
        {
            return !left.Equals(right);
        }

        #endregion

        /// <summary>
        /// Какой запрос создаём.
        /// </summary>
        /// <param name="_from">С какой даты.</param>
        /// <param name="_to">По какую дату.</param>
        /// <returns>Структура.</returns>
        public static DataRequest CreateFromTo(DateTime _from, DateTime _to)
        {
            // The constructor takes (to, count, type, from), so the first argument here is _to and
            // _from goes last. Count is 0 because a FromTo request is bounded by dates.
            return new DataRequest(_to, 0, DataRequestType.FromTo, _from);
        }

        /// <summary>
        /// Какой запрос создаём.
        /// </summary>
        /// <param name="_to">По какую дату (время).</param>
        /// <param name="_days">Дней назад.</param>
        /// <returns>Структура.</returns>
        public static DataRequest CreateDaysBack(DateTime _to, int _days)
        {
            // From is not used for DaysBack and is filled with DateTime.MinValue. Count holds the
            // number of days.
            return new DataRequest(_to, _days, DataRequestType.DaysBack, DateTime.MinValue);
        }

        /// <summary>
        /// Какой запрос создаём.
        /// </summary>
        /// <param name="_to">По какую дату (время).</param>
        /// <param name="_bars">Баров назад.</param>
        /// <returns>Структура.</returns>
        public static DataRequest CreateBarsBack(DateTime _to, int _bars)
        {
            return new DataRequest(_to, _bars, DataRequestType.BarsBack, DateTime.MinValue);
        }

        // Конструктор с параметрами.
        public DataRequest(DateTime to, int count, DataRequestType requestType, DateTime from)
        {
            To = to;
            Count = count;
            RequestType = requestType;
            From = from;
            // Set to true regardless of the arguments. Requests built here never equal a
            // default(DataRequest) with the same other fields.
            ToAlwaysIsNow = true;
        }
    }
}
