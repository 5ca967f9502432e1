/*
 * Holds the store's constants: sale category tags, a set of price points, and product ids grouped
 * into families by their leading digits. In the shown code, the store popup passes SALE_1X or
 * SALE_2X to the store manager to fetch a product list. The ids are strings rather than numbers,
 * so leading zeros are kept and the store's sort compares them as text.
 */
using UnityEngine;

namespace SytaTo
{
    /// <summary>
    /// 상품 SKU, 이벤트 타입.
    /// </summary>
    public class CPurchase
    {
        // 일반, 2X 이벤트.
        public const string SALE_1X         = "1x";
        /// <summary>
        /// The store popup uses this tag instead of SALE_1X whenever the user has a sale running.
        /// </summary>
        public const string SALE_2X         = "2x";

        public const string SALE_TITLE_MOTHER = "MOTHER";
        public const string SALE_TITLE_FATHER = "FATHER";

        // 가격정책.
        public const double PRICE_1        = 0.99;
        /// <summary>
        /// Each price is one cent below the whole number in its name; for example, PRICE_5 is 4.99.
        /// </summary>
        public const double PRICE_2        = 1.99;
        public const double PRICE_3        = 2.99;
        public const double PRICE_5        = 4.99;
        public const double PRICE_10       = 9.99;
        public const double PRICE_15       = 14.99;
        public const double PRICE_20       = 19.99;
        public const double PRICE_25       = 24.99;
        public const double PRICE_30       = 29.99;
        public const double PRICE_40       = 39.99;
        public const double PRICE_50       = 49.99;
        public const double PRICE_60       = 59.99;
        public const double PRICE_80       = 79.99;
        public const double PRICE_100      = 99.99;
        public const double PRICE_200      = 199.99;
        public const double PRICE_300      = 299.99;
        public const double PRICE_500      = 499.99;
        public const double PRICE_700      = 699.99;
        public const double PRICE_1000     = 999.99;

        /// <summary>
        /// 레귤러팩
        /// </summary>
        /// <remarks>
        /// 1000200~1030000
        /// </remarks>
        public const string  COIN2PACK     = "1000200";   // 1
        /// <summary>
        /// Every id here is seven characters long. The store sorts ids as strings in descending
        /// order, and equal length with leading zeros keeps that text order the same as numeric
        /// order. For example, "1030000" sorts before "1002000" either way.
        /// </summary>
        public const string  COIN5PACK     = "1000500";   // 2
        public const string  COIN10PACK    = "1001000";   // 3
        public const string  COIN20PACK    = "1002000";     // 4
        public const string  COIN50PACK    = "1005000";     // 5
        public const string  COIN80PACK    = "1008000";     // 6
        public const string  COIN100PACK   = "1010000";    // 7
        public const string  COIN200PACK   = "1020000";    // 8
        public const string  COIN300PACK   = "1030000";    // 9

        /// <summary>
        /// 딜의팩
        /// </summary>
        /// <remarks>
        /// 2000200~2030000
        /// </remarks>
        public const string  DEAL2PACK     = "2000200";   // 1
        public const string  DEAL5PACK     = "2000500";   // 2
        public const string  DEAL10PACK    = "2001000";     // 3
        public const string  DEAL20PACK    = "2002000";     // 4
        public const string  DEAL50PACK    = "2005000";     // 5
        public const string  DEAL80PACK    = "2008000";     // 6
        public const string  DEAL100PACK   = "2010000";    // 7
        public const string  DEAL200PACK   = "2020000";    // 8
        public const string  DEAL300PACK   = "2030000";    // 9

        /// <summary>
        /// 기타팩
        /// </summary>
        /// <remarks>
        /// 0000100~0001000
        /// </remarks>
        public const string  DAILYREPSIN1  = "0000100";    // 1
        /// <summary>
        /// These are written as strings so the leading zeros stay. As integers, "0000100" would
        /// become 100 and lose the seven-character form the sort relies on.
        /// </summary>
        public const string  DAILYREPSIN3  = "0000300";    // 2
        public const string  DAILYREPSIN5  = "0000500";    // 3
        public const string  DAILYREPSIN10 = "0001000";    // 4
        /// <summary>
        /// Falls between DAILYREPSIN1 and DAILYREPSIN3 when ids are sorted.
        /// </summary>
        public const string  GIFTLUCKY2    = "0000200";

        public const string  STARTERPACK   = "9000200";

        /// <summary>
        /// 신비의 팩
        /// </summary>
        /// <remarks>
        /// 7000xxx
        /// </remarks>
        public const string MYSTERY_DEAL_2PACK      = "7000200";
        public const string MYSTERY_DEAL_5PACK      = "7000500";
        public const string MYSTERY_DEAL_10PACK     = "7001000";
        public const string MYSTERY_DEAL_20PACK     = "7002000";
        public const string MYSTERY_DEAL_40PACK     = "7004000";
        public const string MYSTERY_DEAL_50PACK     = "7005000";
        public const string MYSTERY_DEAL_60PACK     = "7006000";

        /// <summary>
        /// 빙고팩
        /// </summary>
        /// <remarks>
        /// 8100xxx
        /// </remarks>
        public const string BINGO_BRONZE_PACK       = "8100100";
        /// <summary>
        /// Shares the leading 8 with the vault ids below. The second digit, 1 here and 0 there,
        /// tells the two families apart.
        /// </summary>
        public const string BINGO_GOLD_PACK         = "8100200";
        
        /// <summary>
        /// 초기구매팩
        /// </summary>
        /// <remarks>
        /// 3000xxx
        /// </remarks>
        public const string FIRST_PURCHASE_PACK         = "3000100";    // 최초구매팩
        public const string WELCOME_OFFER_2PACK         = "3000200";    // welcome offer2
        public const string WELCOME_OFFER_10PACK        = "3001000";    // welcome offer10
        public const string WELCOME_OFFER_20PACK        = "3002000";    // welcome offer20

        /// <summary>
        /// 금고팩
        /// </summary>
        /// <remarks>
        /// 8000xxx
        /// </remarks>
        public const string VAULT_DEAL_5PACK            = "8000500";
        public const string VAULT_DEAL_10PACK           = "8001000";
        public const string VAULT_DEAL_20PACK           = "8002000";
        public const string VAULT_DEAL_50PACK           = "8005000";
    }
}
