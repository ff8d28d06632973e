namespace PG.Services.InApp
{
    public static class InAppHelper
    {
        /// <summary>
        /// The coins of a coin or stock product are the number that ends its id: coins_500 gives
        /// 500. An id without one gives 0.
        /// </summary>
        public static int GetValue(UM_InAppProduct product)
        {
            string id = product.id;
            int start = id.Length;
            while (start > 0 && char.IsDigit(id[start - 1]))
            {
                start--;
            }
            int value;
            int.TryParse(id.Substring(start), out value);
            return value;
        }
    }
}
