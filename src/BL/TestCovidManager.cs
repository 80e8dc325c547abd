/*
 * Gets data out of a COVID test barcode and saves test lines through a MySQL query helper. The
 * first 8 characters are read as the SIP. A 14-character barcode also carries a month/year.
 * `InsertNewTestCovidLine` passes the model to `sql.InsertTestCovid` and returns that call's
 * result.
 */
using CaldaVel.Models.DTOs;
using CaldaVel.Models.Query;
using System;

namespace CaldaVel.BL
{
    public class TestCovidManager
    {      
        /// <summary>
        /// Each manager instance creates its own query helper when it is built.
        /// </summary>
        MySQLConnectionByQuery sql = new MySQLConnectionByQuery();

        /// <summary>
        /// Inserta una linea de pedido de test de covid
        /// </summary>
        /// <param name="TestCovidLine">Modelo del objeto a Insertar</param>
        /// <returns></returns>
        public bool InsertNewTestCovidLine(TEST_COVID TestCovidLine)
        {
            return sql.InsertTestCovid(TestCovidLine);

        }

        public string GetSipByBarCode(string barcode)
        {
            string result = "";
            try
            {
                // Barcodes of 8 characters or fewer are returned whole. A null barcode throws
                // inside the try, so the method returns an empty string.
                if (barcode.Length > 8)
                {
                    result = barcode.Substring(0, 8);
                }
                else
                {
                    result = barcode;
                }
            }catch(Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// For "12345678AB0524" the remainder is "AB0524", so MM is "05" and AA is "24", giving
        /// "05/24". The two characters after the SIP are skipped.
        /// </summary>
        public string GetDateByBarcode(string barcode)
        {

            // This text is returned when the barcode is not exactly 14 characters long, the month
            // is invalid, the year does not parse, or any exception occurs.
            string result = "MM/AA";
            try
            {
                string partialBarcode = "";

                if (barcode.Length > 8)
                {
                    partialBarcode = barcode.Substring(8);
                    if (partialBarcode.Length == 6)
                    {
                        bool isBad = false;
                        int newResult = 0;
                        string partialMM = partialBarcode.Substring(2, 2);
                        string partialAA = partialBarcode.Substring(4);

                        // The month is rejected when it fails to parse, is 0, or is above 12.
                        if (!Int32.TryParse(partialMM, out newResult) || newResult == 0 || newResult > 12)
                        {
                            isBad = true;
                        }
                        newResult = 0;
                        // The year is flagged only when it fails to parse, because TryParse then
                        // leaves 0. A parsed "00" is accepted.
                        if (!isBad && !Int32.TryParse(partialAA, out newResult))
                        {
                            if (newResult == 0)
                            {
                                isBad = true;
                            }
                        }

                        if (!isBad)
                        {
                            result = partialMM + "/" + partialAA;
                        }

                    }
                }

            }catch(Exception)
            {
                result = "MM/AA";
            }
            return result;
        }
    }
}
