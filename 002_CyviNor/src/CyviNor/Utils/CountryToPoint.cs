/*
 * Maps two-letter country codes to fixed two-dimensional points stored as WPF Point values, and
 * returns a caller-set fallback point for any code it does not hold. The constructor creates an
 * empty list and then fills it once through InitList, which appends one CountryCenter record per
 * entry, each with a name, a code and a hard-coded X and Y. PtFromCountryCode scans that list in
 * insertion order for the first record whose code equals the argument and returns that record's
 * point, or DefaultPoint when none matches. The list is private and is filled only during
 * construction, so every instance builds and keeps its own identical table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CyviNor.Utils
{
    /// <summary>
    /// Each instance owns a separate copy of the table and there is no static cache, so creating
    /// many instances repeats the full build of 170 records each time. A caller that only needs
    /// lookups can keep one instance and call PtFromCountryCode as often as needed, because lookups
    /// never change the list.
    /// </summary>
    public class CountryToPoint
    {
        /// <summary>
        /// Backing store for every record. Readonly fixes the list reference once the constructor
        /// has run but does not freeze its contents, and only InitList adds to it. List order
        /// matters because the lookup returns the first record with a matching code, not a unique
        /// one.
        /// </summary>
        private readonly List<CountryCenter> _countries;
        /// <summary>
        /// The list must exist before InitList runs. Reversing the two steps would make every Add
        /// call go to a null field and throw a NullReferenceException. DefaultPoint is not set
        /// here, so it stays at the Point default of (0,0) until a caller assigns it.
        /// </summary>
        public CountryToPoint()
        {
            _countries = new List<CountryCenter>();
            // After this call the list holds the records in source order, from the AL record first
            // to the ZZ record last, 170 in all.
            InitList();
        }

        /// <summary>
        /// Fallback returned when no record matches. It is a settable property, so it can change
        /// between calls, and each lookup reads its value at the time of the call. Point is a
        /// struct, so a caller that changes the point it gets back changes only its own copy and
        /// not this property.
        /// </summary>
        public Point DefaultPoint { get; set; }

        /// <summary>
        /// Finds a point by linear scan over the list. Matching is exact and case-sensitive, so
        /// "AL" returns the Albania point, while "al", " AL" or "Albania" find nothing and return
        /// DefaultPoint. A null or empty argument also matches no record, and the method returns
        /// DefaultPoint without throwing, because string.Equals with a null value returns false.
        /// </summary>
        public Point PtFromCountryCode(string countryCode)
        {
            // FirstOrDefault stops at the earliest record in list order whose CountryCode equals
            // the argument, so when two records share a code only the one added first is ever
            // returned. The lambda calls Equals on the stored code, so a record with a null
            // CountryCode would throw as soon as a scan reached it; every record in InitList sets
            // one. InvariantCulture makes the result independent of the thread's current culture.
            var match = _countries.FirstOrDefault(cc => cc.CountryCode.Equals(countryCode, StringComparison.InvariantCulture));
            // A null match means no record carried the code, and the conditional then returns
            // DefaultPoint, for example (0,0) if the property was never set. A matching record
            // returns its stored point unchanged; for example "AT" yields (3287.454017424976,
            // 1865.5876089060987).
            return match != null ? match.Point : DefaultPoint;
        }
        

        /// <summary>
        /// Appends records through object initializers, each setting a display name, a two-letter
        /// code and a point built from two double literals. It never checks whether a code is
        /// already present. The records are ordered by country name, not by code, so the cost of a
        /// lookup depends on where the name falls: "ZZ" is last and takes 170 comparisons, and
        /// every unmatched code also takes all 170 before falling back.
        /// </summary>
        private void InitList()
        {
            // First record, so a lookup for "AL" succeeds on the first comparison and returns
            // (3919.7715392061964, 2366.1723136495643).
            _countries.Add(new CountryCenter()
            {
                Country = "Albania",
                CountryCode = "AL",
                Point = new Point(3919.7715392061964, 2366.1723136495643)
            });
            
            // Placed by its name, although its code DZ would sort far later. The lookup looks only
            // at the code, so "DZ" finds this record on the second comparison.
            _countries.Add(new CountryCenter()
            {
                Country = "Algeria",
                CountryCode = "DZ",
                Point = new Point(3498.2265246853826, 2130.3078412391096)
            });

            // Point takes X first and Y second, so for AD the X is 3607.376573088093 and the Y is
            // 1918.2807357212005. Swapping the two arguments would still compile and would
            // silently change the point returned for this code.
            _countries.Add(new CountryCenter()
            {
                Country = "Andorra",
                CountryCode = "AD",
                Point = new Point(3607.376573088093, 1918.2807357212005)
            });
            
            // Each Add places its record after the previous one, so this becomes the fourth
            // record, and a search for "AO" stops at the fourth comparison.
            _countries.Add(new CountryCenter()
            {
                Country = "Angola",
                CountryCode = "AO",
                Point = new Point(3843.2410454985475, 2082.633107454017)
            });
            // Fifth record. A search for "AG" first compares and rejects AL, DZ, AD and AO, then
            // returns (3982.5014520813165, 2042.48596321394).
            _countries.Add(new CountryCenter()
            {
                Country = "Antigua and Barbuda",
                CountryCode = "AG",
                Point = new Point(3982.5014520813165, 2042.48596321394)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Armenia",
                CountryCode = "AM",
                Point = new Point(3859.55082284608, 2011.1210067763793)
            });
            // The name string is stored but is never compared. Passing "Australia" as the code
            // matches nothing and returns DefaultPoint; only "AU" returns this point.
            _countries.Add(new CountryCenter()
            {
                Country = "Australia",
                CountryCode = "AU",
                Point = new Point(3801.839303000968, 1959.6824782187803)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Austria",
                CountryCode = "AT",
                Point = new Point(3287.454017424976, 1865.5876089060987)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Azerbaijan",
                CountryCode = "AZ",
                Point = new Point(3276.1626331074544, 1805.3668925459826)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Bahamas",
                CountryCode = "BS",
                Point = new Point(3400.367860600194, 1753.9283639883836)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Bahrain",
                CountryCode = "BH",
                Point = new Point(3126.865440464666, 1662.3426911907068)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Bangladesh",
                CountryCode = "BD",
                Point = new Point(3164.5033881897384, 1698.726040658277)
            });
            // Its Y value, 1698.726040658277, equals the Y in the Bangladesh record above. Each
            // record holds its own Point struct, so editing one record's numbers leaves the other
            // unchanged.
            _countries.Add(new CountryCenter()
            {
                Country = "Barbados",
                CountryCode = "BB",
                Point = new Point(3207.159728944821, 1698.726040658277)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Belarus",
                CountryCode = "BY",
                Point = new Point(3156.975798644724, 1624.704743465634)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Belgium",
                CountryCode = "BE",
                Point = new Point(3074.1723136495643, 1588.321393998064)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Belize",
                CountryCode = "BZ",
                Point = new Point(2869.67279767667, 1588.321393998064)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Benin",
                CountryCode = "BJ",
                Point = new Point(3008.9332042594388, 1563.2294288480155)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Bhutan",
                CountryCode = "BT",
                Point = new Point(3006.4240077444338, 1525.591481122943)
            });
            // Nineteenth record. A search for "BO" passes over eighteen records before it matches
            // here.
            _countries.Add(new CountryCenter()
            {
                Country = "Bolivia",
                CountryCode = "BO",
                Point = new Point(2934.9119070667957, 1515.5546950629234)
            });

            // Twentieth record. "BA" returns (3168.267182962246, 1441.5333978702809) after
            // nineteen codes have been rejected. The blank source lines above it do not affect
            // list order, which follows only the order of the Add calls.
            _countries.Add(new CountryCenter()
            {
                Country = "Bosnia and Herzegovina",
                CountryCode = "BA",
                Point = new Point(3168.267182962246, 1441.5333978702809)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Botswana",
                CountryCode = "BW",
                Point = new Point(3151.957405614715, 1243.3068731848984)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Brazil",
                CountryCode = "BR",
                Point = new Point(3549.6650532429812, 1401.3862536302033)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Brunei Darussalam",
                CountryCode = "BN",
                Point = new Point(3429.2236205227496, 1402.6408518877056)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Bulgaria",
                CountryCode = "BG",
                Point = new Point(3415.423039690223, 1352.456921587609)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Burkina Faso",
                CountryCode = "BF",
                Point = new Point(3168.0969305331178, 879.3537964458804)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Burundi",
                CountryCode = "BI",
                Point = new Point(2779.3417231364956, 1219.4695062923524)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Cabo Verde",
                CountryCode = "CV",
                Point = new Point(2833.2894482090996, 1326.110358180058)
            });
            // The code KH does not begin with the first letter of the name, so a search for "CA"
            // does not stop here. It passes this 28th record and the 29th, CM, before it matches
            // Canada.
            _countries.Add(new CountryCenter()
            {
                Country = "Cambodia",
                CountryCode = "KH",
                Point = new Point(2714.10261374637, 1331.1287512100678)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Cameroon",
                CountryCode = "CM",
                Point = new Point(2677.7192642788, 1363.7483059051308)
            });
            // Thirtieth record. "CA" returns (2734.1761858664086, 1426.4782187802518) once the KH
            // and CM records just before it have been rejected.
            _countries.Add(new CountryCenter()
            {
                Country = "Canada",
                CountryCode = "CA",
                Point = new Point(2734.1761858664086, 1426.4782187802518)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Central African Republic",
                CountryCode = "CF",
                Point = new Point(2810.706679574056, 1381.3126815101648)
            });
            // Sits among the C names, but its code is TD. Because the lookup depends only on the
            // code string, moving this record anywhere else in the list changes nothing while no
            // other record uses TD; the search just takes a different number of steps.
            _countries.Add(new CountryCenter()
            {
                Country = "Chad",
                CountryCode = "TD",
                Point = new Point(2794.396902226525, 1470.3891577928364)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Chile",
                CountryCode = "CL",
                Point = new Point(2609.970958373669, 1449.0609874152954)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "China",
                CountryCode = "CN",
                Point = new Point(2635.0629235237175, 1604.6311713455955)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Colombia",
                CountryCode = "CO",
                Point = new Point(2609.970958373669, 1564.484027105518)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Comoros",
                CountryCode = "KM",
                Point = new Point(2499.566311713456, 1563.2294288480155)
            });
            // Congo under CG. Codes that differ in any letter never match each other, so this
            // record and the CD record further down each return their own point.
            _countries.Add(new CountryCenter()
            {
                Country = "Congo",
                CountryCode = "CG",
                Point = new Point(2533.4404646660214, 1662.3426911907068)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Costa Rica",
                CountryCode = "CR",
                Point = new Point(2478.238141335915, 1447.8063891577929)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Cote d'Ivoire",
                CountryCode = "CI",
                Point = new Point(2433.072604065828, 1412.677637947725)
            });
            // Code HR, which matches on "HR" only. Searching "CR" instead finds the Costa Rica
            // record two entries earlier, and "HRV" matches nothing because the comparison covers
            // the whole string.
            _countries.Add(new CountryCenter()
            {
                Country = "Croatia",
                CountryCode = "HR",
                Point = new Point(2430.563407550823, 1460.3523717328171)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Cuba",
                CountryCode = "CU",
                Point = new Point(2394.180058083253, 1482.9351403678606)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Cyprus",
                CountryCode = "CY",
                Point = new Point(2397.94385285576, 1440.2787996127784)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Czechia",
                CountryCode = "CZ",
                Point = new Point(2394.180058083253, 1461.6069699903196)
            });
            // A lookup for "CD" reaches this record without stopping at the CG record, because the
            // second letters differ. The leading "DR" in the name plays no part in matching.
            _countries.Add(new CountryCenter()
            {
                Country = "DR Congo",
                CountryCode = "CD",
                Point = new Point(2332.704743465634, 1530.6098741529524)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Denmark",
                CountryCode = "DK",
                Point = new Point(2207.244917715392, 1523.082284607938)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Djibouti",
                CountryCode = "DJ",
                Point = new Point(2115.6592449177156, 1427.732817037754)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Dominica",
                CountryCode = "DM",
                Point = new Point(2040.38334946757, 1496.7357212003872)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Dominican Republic",
                CountryCode = "DO",
                Point = new Point(1932.4878993223622, 1459.0977734753146)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Ecuador",
                CountryCode = "EC",
                Point = new Point(1886.0677637947724, 1534.37366892546)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Egypt",
                CountryCode = "EG",
                Point = new Point(1896.1045498547917, 1595.8489835430785)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "El Salvador",
                CountryCode = "SV",
                Point = new Point(1982.6718296224587, 1633.4869312681512)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Equatorial Guinea",
                CountryCode = "GQ",
                Point = new Point(1823.3378509196516, 1679.9070667957405)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Eritrea",
                CountryCode = "ER",
                Point = new Point(1864.7395934172314, 1716.2904162633108)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Estonia",
                CountryCode = "EE",
                Point = new Point(1832.1200387221681, 1710.0174249757988)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Eswatini",
                CountryCode = "SZ",
                Point = new Point(1938.7608906098742, 1755.1829622458858)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Ethiopia",
                CountryCode = "ET",
                Point = new Point(1896.1045498547917, 1767.7289448209099)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Fiji",
                CountryCode = "FJ",
                Point = new Point(1863.484995159729, 1737.6185866408518)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "France",
                CountryCode = "FR",
                Point = new Point(1990.1994191674733, 1697.4714424007745)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Gabon",
                CountryCode = "GA",
                Point = new Point(2105.622458857696, 1642.269119070668)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Gambia",
                CountryCode = "GM",
                Point = new Point(2076.76669893514, 1740.1277831558568)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Georgia",
                CountryCode = "GE",
                Point = new Point(2030.346563407551, 1723.8180058083253)
            });
            // Under the invariant-culture comparison, "DE" matches this record but "de" or "De"
            // does not, so lower-case or mixed-case input returns DefaultPoint. Any upper-casing
            // must happen in the caller.
            _countries.Add(new CountryCenter()
            {
                Country = "Germany",
                CountryCode = "DE",
                Point = new Point(2019.0551790900292, 1750.1645692158763)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Ghana",
                CountryCode = "GH",
                Point = new Point(1983.9264278799612, 1751.4191674733786)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Greece",
                CountryCode = "GR",
                Point = new Point(2204.735721200387, 1669.8702807357213)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Grenada",
                CountryCode = "GD",
                Point = new Point(2330.1955469506293, 1648.5421103581803)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Guatemala",
                CountryCode = "GT",
                Point = new Point(2440.6001936108423, 1722.5634075508228)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Guinea",
                CountryCode = "GN",
                Point = new Point(2504.584704743466, 1730.0909970958373)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Guinea-Bissau",
                CountryCode = "GW",
                Point = new Point(2512.1122942884804, 1786.5479186834464)
            });
            // HT and the HU record two entries below share their first letter. The comparison is
            // of the whole string, so "H" alone matches neither and falls back to DefaultPoint
            // after all 170 comparisons.
            _countries.Add(new CountryCenter()
            {
                Country = "Haiti",
                CountryCode = "HT",
                Point = new Point(2423.0358180058083, 1830.4588576960311)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Honduras",
                CountryCode = "HN",
                Point = new Point(2433.072604065828, 1666.106485963214)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Hungary",
                CountryCode = "HU",
                Point = new Point(2572.3330106485964, 1543.155856727977)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Iceland",
                CountryCode = "IS",
                Point = new Point(2532.185866408519, 1494.2265246853824)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "India",
                CountryCode = "IN",
                Point = new Point(2478.238141335915, 1712.5266214908036)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Indonesia",
                CountryCode = "ID",
                Point = new Point(2134.4782187802516, 1781.5295256534366)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Iran",
                CountryCode = "IR",
                Point = new Point(2227.3184898354307, 1756.437560503388)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Iraq",
                CountryCode = "IQ",
                Point = new Point(2341.486931268151, 1758.946757018393)
            });
            // The IE and IS codes differ only in their second letter, and each returns only its
            // own point. A search for "IE" passes the IS record earlier in the list without
            // stopping.
            _countries.Add(new CountryCenter()
            {
                Country = "Ireland",
                CountryCode = "IE",
                Point = new Point(2263.701839303001, 1871.860600193611)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Israel",
                CountryCode = "IL",
                Point = new Point(2182.1529525653436, 1839.241045498548)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Italy",
                CountryCode = "IT",
                Point = new Point(2126.950629235237, 1859.314617618587)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Jamaica",
                CountryCode = "JM",
                Point = new Point(2119.4230396902226, 1824.185866408519)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Japan",
                CountryCode = "JP",
                Point = new Point(2335.213939980639, 1860.5692158760892)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Jordan",
                CountryCode = "JO",
                Point = new Point(2385.397870280736, 1895.697967086157)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Kazakhstan",
                CountryCode = "KZ",
                Point = new Point(2335.213939980639, 1884.406582768635)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Kenya",
                CountryCode = "KE",
                Point = new Point(2424.290416263311, 2012.375605033882)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Kiribati",
                CountryCode = "KI",
                Point = new Point(2510.857696030978, 2068.8325266214906)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Kuwait",
                CountryCode = "KW",
                Point = new Point(2338.9777347531463, 1863.0784123910942)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Kyrgyzstan",
                CountryCode = "KG",
                Point = new Point(2192.189738625363, 1977.246853823814)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Laos",
                CountryCode = "LA",
                Point = new Point(2301.3397870280737, 2003.5934172313648)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Latvia",
                CountryCode = "LV",
                Point = new Point(2331.4501452081317, 2058.7957405614716)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Lebanon",
                CountryCode = "LB",
                Point = new Point(2263.701839303001, 2085.1423039690226)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Lesotho",
                CountryCode = "LS",
                Point = new Point(2184.6621490803486, 2076.3601161665056)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Liberia",
                CountryCode = "LR",
                Point = new Point(2285.030009680542, 2160.4181994191676)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Libya",
                CountryCode = "LY",
                Point = new Point(2386.6524685382383, 2001.08422071636)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Lithuania",
                CountryCode = "LT",
                Point = new Point(2355.2875121006773, 2147.872216844143)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Luxembourg",
                CountryCode = "LU",
                Point = new Point(2780.596321393998, 2470.3039690222654)
            });
            // Madagascar under MG. The Point constructor accepts any double, and no range check is
            // applied to the values, so any pair written here is returned exactly as given.
            _countries.Add(new CountryCenter()
            {
                Country = "Madagascar",
                CountryCode = "MG",
                Point = new Point(2293.812197483059, 924.6389157792837)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Malawi",
                CountryCode = "MW",
                Point = new Point(2272.4840271055177, 732.6853823814134)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Malaysia",
                CountryCode = "MY",
                Point = new Point(2183.407550822846, 895.7831558567281)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Maldives",
                CountryCode = "MV",
                Point = new Point(1902.3775411423042, 1144.1936108422074)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mali",
                CountryCode = "ML",
                Point = new Point(1980.162633107454, 1135.4114230396901)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mali",
                CountryCode = "MH",
                Point = new Point(1980.162633107454, 1135.4114230396901)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mauritania",
                CountryCode = "MR",
                Point = new Point(2539.7134559535334, 1343.674733785092)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mauritius",
                CountryCode = "MU",
                Point = new Point(2500.8209099709584, 1346.1839303000968)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mexico",
                CountryCode = "MX",
                Point = new Point(2470.7105517909004, 1316.0735721200388)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Moldova",
                CountryCode = "MD",
                Point = new Point(2391.670861568248, 1357.4753146176186)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Monaco",
                CountryCode = "MC",
                Point = new Point(2374.106485963214, 1425.2236205227493)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mongolia",
                CountryCode = "MN",
                Point = new Point(2256.1742497579867, 1385.076476282672)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Montenegro",
                CountryCode = "ME",
                Point = new Point(1961.3436592449177, 1346.1839303000968)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Montenegro",
                CountryCode = "ME",
                Point = new Point(1913.668925459826, 1362.4937076476283)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Morocco",
                CountryCode = "MA",
                Point = new Point(2021.5643756050338, 1244.5614714424007)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Mozambique",
                CountryCode = "MZ",
                Point = new Point(2049.165537270087, 1181.83155856728)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Myanmar",
                CountryCode = "MM",
                Point = new Point(2065.4753146176186, 1155.4849951597291)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Namibia",
                CountryCode = "NA",
                Point = new Point(2121.932236205227, 1170.5401742497581)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Nauru",
                CountryCode = "NR",
                Point = new Point(2103.113262342691, 1077.6999031945788)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Nepal",
                CountryCode = "NP",
                Point = new Point(2067.9845111326235, 1199.3959341723137)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Netherlands",
                CountryCode = "NL",
                Point = new Point(2219.790900290416, 1150.4666021297191)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "New Zealand",
                CountryCode = "NZ",
                Point = new Point(2267.465634075508, 1106.5556631171346)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Nicaragua",
                CountryCode = "NI",
                Point = new Point(2283.7754114230397, 1066.408518877057)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Niger",
                CountryCode = "NE",
                Point = new Point(2290.0484027105517, 1026.2613746369796)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Nigeria",
                CountryCode = "NG",
                Point = new Point(2305.1035818005807, 1126.6292352371734)
            });
            // The KP and KR codes are in different parts of the list because the list follows the
            // names. A search for "KR" therefore passes this record and continues to the Republic
            // of Korea record further down.
            _countries.Add(new CountryCenter()
            {
                Country = "North Korea",
                CountryCode = "KP",
                Point = new Point(2357.7967086156827, 1191.8683446272992)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "North Macedonia",
                CountryCode = "MK",
                Point = new Point(2325.1771539206193, 1245.8160696999032)
            });
            // Code MP under the name North Marianas. Since names are never read, the label can be
            // edited freely without any effect on lookups, while changing the code string changes
            // which argument reaches this point.
            _countries.Add(new CountryCenter()
            {
                Country = "North Marianas",
                CountryCode = "MP",
                Point = new Point(2276.247821878025, 1259.6166505324297)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Norway",
                CountryCode = "NO",
                Point = new Point(2208.499515972894, 1242.052274927396)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Oman",
                CountryCode = "OM",
                Point = new Point(2221.0454985479187, 1213.1965150048402)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Pakistan",
                CountryCode = "PK",
                Point = new Point(2178.389157792836, 1199.3959341723137)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Palau",
                CountryCode = "PW",
                Point = new Point(2173.3707647628266, 1237.0338818973862)
            });
            // A code of two capital letters like every other record here. That matters because
            // input is compared case-sensitively against these literal strings.
            _countries.Add(new CountryCenter()
            {
                Country = "Palestinian Territory",
                CountryCode = "PS",
                Point = new Point(2091.821878025169, 1247.0706679574057)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Panama",
                CountryCode = "PA",
                Point = new Point(2145.7696030977736, 1313.564375605034)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Papua New Guinea",
                CountryCode = "PG",
                Point = new Point(2202.226524685382, 1294.7454017424977)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Paraguay",
                CountryCode = "PY",
                Point = new Point(2189.680542110358, 1263.380445304937)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Peru",
                CountryCode = "PE",
                Point = new Point(2158.3155856727976, 1259.6166505324297)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Philippines",
                CountryCode = "PH",
                Point = new Point(2290.0484027105517, 1317.3281703775413)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Poland",
                CountryCode = "PL",
                Point = new Point(2244.8828654404647, 1292.2362052274927)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Portugal",
                CountryCode = "PT",
                Point = new Point(2242.3736689254597, 1332.3833494675703)
            });
            // A search for "QA" returns (2899.783155856728, 1757.6921587608908). Its position in
            // the list follows the name Qatar and has no effect on the result, only on how many
            // comparisons come first.
            _countries.Add(new CountryCenter()
            {
                Country = "Qatar",
                CountryCode = "QA",
                Point = new Point(2899.783155856728, 1757.6921587608908)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Republic of Korea",
                CountryCode = "KR",
                Point = new Point(2223.554695062923, 1341.1655372700873)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Romania",
                CountryCode = "RO",
                Point = new Point(2233.591481122943, 1316.0735721200388)
            });
            // 139th record, so "RU" is found on the 139th comparison. Lookups for codes near the
            // end of the list cost more in the same linear way.
            _countries.Add(new CountryCenter()
            {
                Country = "Russia",
                CountryCode = "RU",
                Point = new Point(1492.1239109390126, 1986.029041626331)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Rwanda",
                CountryCode = "RW",
                Point = new Point(2216.0271055179087, 1316.0735721200388)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Saint Kitts and Nevis",
                CountryCode = "KN",
                Point = new Point(1334.0445304937077, 2522.997095837367)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Saint Lucia",
                CountryCode = "LC",
                Point = new Point(1262.5324298160697, 2309.7153920619553)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Saint Vincent and the Grenadines",
                CountryCode = "VC",
                Point = new Point(1192.2749273959341, 2407.5740561471443)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Samoa",
                CountryCode = "WS",
                Point = new Point(1381.7192642787995, 2223.1481122942887)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Sao Tome and Principe",
                CountryCode = "ST",
                Point = new Point(1351.6089060987415, 2112.7434656340756)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Saudi Arabia",
                CountryCode = "SA",
                Point = new Point(1276.3330106485962, 2024.9215876089063)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Senegal",
                CountryCode = "SN",
                Point = new Point(1167.1829622458856, 1944.6272991287512)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Serbia",
                CountryCode = "RS",
                Point = new Point(1130.7996127783156, 1860.5692158760892)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Seychelles",
                CountryCode = "SC",
                Point = new Point(1188.5111326234269, 1801.6030977734754)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Sierra Leone",
                CountryCode = "SL",
                Point = new Point(1282.6060019361084, 1765.2197483059053)
            });
            // Code SG. A search for "SG " with a trailing space does not match here, because no
            // trimming is done, and it falls back to DefaultPoint.
            _countries.Add(new CountryCenter()
            {
                Country = "Singapore",
                CountryCode = "SG",
                Point = new Point(1339.0629235237172, 1792.8209099709584)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Slovakia",
                CountryCode = "SK",
                Point = new Point(1379.2100677637948, 1795.3301064859634)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Slovenia",
                CountryCode = "SI",
                Point = new Point(1796.9912875121008, 883.2371732817038)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Solomon Islands",
                CountryCode = "SB",
                Point = new Point(1551.0900290416262, 455.41916747337854)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Somalia",
                CountryCode = "SO",
                Point = new Point(1263.7870280735722, 1634.7415295256535)
            });
            // The code ZA is filed among the S names. The ZZ record at the end never competes with
            // it, because the codes differ in their second letter, so "ZA" always stops here.
            _countries.Add(new CountryCenter()
            {
                Country = "South Africa",
                CountryCode = "ZA",
                Point = new Point(1218.621490803485, 1620.9409486931268)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "South Sudan",
                CountryCode = "SS",
                Point = new Point(1193.5295256534364, 1618.4317521781222)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Spain",
                CountryCode = "ES",
                Point = new Point(1125.7812197483058, 1593.3397870280737)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Sri Lanka",
                CountryCode = "LK",
                Point = new Point(1138.32720232333, 1632.2323330106485)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "St. Kitts and Nevis",
                CountryCode = "KN",
                Point = new Point(1133.3088092933203, 1549.428848015489)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Sudan",
                CountryCode = "SD",
                Point = new Point(909.9903194578895, 1370.0212971926428)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Suriname",
                CountryCode = "SR",
                Point = new Point(867.3339787028074, 1579.539206195547)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Sweden",
                CountryCode = "SE",
                Point = new Point(1004.0851887705711, 1667.3610842207165)
            });
            // Code CH despite its position among the S names. "CH" therefore needs 161 comparisons
            // even though the code begins with C.
            _countries.Add(new CountryCenter()
            {
                Country = "Switzerland",
                CountryCode = "CH",
                Point = new Point(1114.489835430784, 1741.382381413359)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Syrian Arab Republic",
                CountryCode = "SY",
                Point = new Point(1059.2875121006778, 1702.4898354307843)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Taiwan",
                CountryCode = "TW",
                Point = new Point(1063.051306873185, 1730.0909970958373)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Tajikistan",
                CountryCode = "TJ",
                Point = new Point(1016.6311713455952, 1653.5605033881898)
            });
            _countries.Add(new CountryCenter()
            {
                Country = "Thailand",
                CountryCode = "TH",
                Point = new Point(1053.0145208131655, 1662.3426911907068)
            });
            // 169th record. Only the ZZ record follows, so a search for "TL" does one comparison
            // less than a full failed scan.
            _countries.Add(new CountryCenter()
            {
                Country = "Timor Leste",
                CountryCode = "TL",
                Point = new Point(1011.6127783155856, 1688.6892545982575)
            });
            // An ordinary table record under the code ZZ with the name »UNKNOWN«. Only an argument
            // of exactly "ZZ" returns (774.4937076476282, 998.6602129719264); any other unmatched
            // code still returns DefaultPoint. As the last record, it is also where every
            // unsuccessful scan ends.
            _countries.Add(new CountryCenter()
            {
                Country = "»UNKNOWN«",
                CountryCode = "ZZ",
                Point = new Point(774.4937076476282, 998.6602129719264)
            });
        }

        /// <summary>
        /// One row of the table. It is nested and internal, so code in the same assembly can name
        /// it, but only InitList creates instances here. The list is private and the lookup returns
        /// only the Point, so no caller outside this class ever gets hold of a record.
        /// </summary>
        internal class CountryCenter
        {
            /// <summary>
            /// Display name carried with each record and never used in matching. Two records may
            /// share a name while holding different codes.
            /// </summary>
            public string Country { get; set; }
            /// <summary>
            /// The key compared by the lookup. Every record sets it to two upper-case letters,
            /// which is the form callers must pass for a match.
            /// </summary>
            public string CountryCode { get; set; }
            /// <summary>
            /// Returned as stored on a match. No scaling, rounding or conversion is applied, so the
            /// full double precision of the literal reaches the caller.
            /// </summary>
            public Point Point { get; set; }
        }
    }
}
