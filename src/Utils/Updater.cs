/*
 * Queries release rows and a tester list through short-lived entity contexts, and compares release
 * versions with the running version to decide whether an update is offered. Each query opens its
 * own context and reads the newest matching row by id, or null when none matches. Releases flagged
 * as test mode are offered only to users whose contact id appears among the testers that are not
 * soft-deleted.
 */
using CaldaVel.Models.prod;
using CaldaVel.Models.Query;
using CaldaVel.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CaldaVel.Utils
{
    class Updater
    {
        static MySQLConnectionByQuery mysql;

        public static C_COFAWIN getTestVersionSyvodex()
        {
            C_COFAWIN lastcofa;

            using (syvodex_web_prodEntities entities = new syvodex_web_prodEntities())
            {
                // Test-mode rows come first, the newest (highest id) of them first.
                lastcofa = entities.C_COFAWIN.OrderByDescending(x => x.testMode == true).ThenByDescending(x => x.id).FirstOrDefault();
            }

            return lastcofa;
        }

        /// <summary>
        /// Returns the highest-id row whose test flag equals testmode, or null when no such row
        /// exists.
        /// </summary>
        public static C_COFAWIN getLastVersionSyvodex(bool testmode=false)
        {
            C_COFAWIN lastcofa;

            using (syvodex_web_prodEntities entities = new syvodex_web_prodEntities())
            {
                lastcofa = entities.C_COFAWIN.Where(x => x.testMode == testmode  ).OrderByDescending(x => x.id).FirstOrDefault();
            }
            return lastcofa;
        }

        /// <summary>
        /// Matches the version by exact equality. When no row matches, the empty string is returned
        /// instead of null.
        /// </summary>
        public static string GetLinkFromV(double version)
        {
            string link = "";
            C_COFAWIN syvodex;
            using (syvodex_web_prodEntities entities = new syvodex_web_prodEntities())
            {
                syvodex = entities.C_COFAWIN.Where(x => x.Version == version).OrderByDescending(x => x.id).FirstOrDefault();

            }
            if (syvodex != null)
            {
                link = syvodex.link;
            }
            return link;
        }

        /// <summary>
        /// float.Parse throws when Software.Version is not a plain number, so every comparison
        /// against the running version depends on that value being well formed.
        /// </summary>
        public static float getThisVersion()
        {

            // The version is written with a dot, so "2.5" parses as 2.5 whatever the culture.
            return float.Parse(Software.Version, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A newer public release always wins. Only when none exists does a newer test release
        /// count, and then only for a listed tester. Example: running 2.5, public 2.5, test 2.6,
        /// user listed as tester, so the result is true.
        /// </summary>
        public static bool NeedUpdateSoftwareSyvodex()
        {
            mysql = new MySQLConnectionByQuery();


            bool needUpdate = false;
            C_COFAWIN cofawin = getLastVersionSyvodex(false);
            if (cofawin.Version > getThisVersion())
            {
                needUpdate = true;

                return needUpdate;
            }
            else
            {
                C_COFAWIN cofav = getLastVersionSyvodex(true);
                if (cofav != null && cofav.Version > getThisVersion())
                {
                    List<C_COFAWIN_TESTERS> testers = GetTesters();
                    string colegiado = Tools.getUserInfo().idContactoNavision.ToString();

                    // Compares as strings, so the user's id text must match the tester's colegiado
                    // text exactly.
                    C_COFAWIN_TESTERS tester = testers.Where(x => x.colegiado.ToString().Equals(colegiado)).FirstOrDefault();
                    if (tester != null)
                    {
                        needUpdate = true;
                    }
                }
            }
            return needUpdate;
        }

        public static List<C_COFAWIN_TESTERS> GetTesters()
        {
            List<C_COFAWIN_TESTERS> testers;
            using (syvodex_web_prodEntities entities = new syvodex_web_prodEntities())
            {
                // ToList runs the query before the context is disposed, so the returned list stays
                // usable after the using block.
                testers = entities.C_COFAWIN_TESTERS.Where(x => x.softDelete == false).ToList(); 
            }
            return testers;
        }

        public static bool  IsTester()
        {
            bool isTester = false;
            List<C_COFAWIN_TESTERS> testers = GetTesters();
            string colegiado = Tools.getUserInfo().idContactoNavision.ToString();

            // Convert.ToInt32 throws if the id text is not numeric or does not fit in an int.
            int iColegiado = Convert.ToInt32(colegiado);

            if (testers.Where(x => x.colegiado == iColegiado)
                .FirstOrDefault() !=null)
            {
                isTester = true;
                return isTester;

            }

            return isTester;
        }
        /// <summary>
        /// Returns the release only when it is strictly newer than the running version. An equal or
        /// older release yields null.
        /// </summary>
        public static C_COFAWIN NewVersionForMe(bool isTester)
        {
            C_COFAWIN cofawin = GetLatestVersionForMe(isTester);

            if (cofawin.Version > getThisVersion())
            {
                return cofawin;
            }
            
            return null;
        }
        public static C_COFAWIN GetLatestVersionForMe(bool testmode = false)
        {
            // Any exception is swallowed. If the first query throws, the caller gets this blank
            // instance rather than null.
            C_COFAWIN cofawin = new C_COFAWIN();
            try
            {
                bool latestFlag = false;
                using (syvodex_web_prodEntities entities = new syvodex_web_prodEntities())
                {
                    cofawin = entities.C_COFAWIN.Where(x=>x.testMode == testmode).OrderByDescending(x => x.id).FirstOrDefault(); 


                    if (cofawin != null)
                    {
                        latestFlag = true;
                    }
                    // A tester with no test-mode release falls back to the newest public release.
                    if (testmode && !latestFlag)
                    {
                        cofawin = entities.C_COFAWIN.Where(x => x.testMode == false).OrderByDescending(x => x.id).FirstOrDefault();
                    }


                }
            }
            catch (Exception)
            {
            }
            return cofawin;
        }
        /// <summary>
        /// Same lookup and fallback as GetLatestVersionForMe, but database errors propagate, and it
        /// returns null when no row matches.
        /// </summary>
        public static C_COFAWIN GetLatestVersion(bool testmode = false)
        {
            C_COFAWIN cofawin;

            using (syvodex_web_prodEntities entities = new syvodex_web_prodEntities())
            {
                cofawin = entities.C_COFAWIN.Where(x => x.testMode == testmode).OrderByDescending(x => x.id).FirstOrDefault();
                if (testmode && cofawin == null)
                {
                    cofawin = entities.C_COFAWIN.Where(x => x.testMode == false).OrderByDescending(x => x.id).FirstOrDefault();
                }
            }
            return cofawin;
        }
    }
}
