/*
 * Defines a fixed set of opaque colours as static read-only fields, each built from a 32-bit ARGB
 * literal through Color.FromUint when the class is first initialised. The colours fall into named
 * families whose numeric suffix runs from 0 upward in steps of 5, and in most families a higher
 * suffix gives a lighter shade. The class has no methods and no changeable state; callers read the
 * fields by name. Four fields at the end stand outside the families, and two of them read family
 * fields, so declaration order matters because static initialisers run from top to bottom.
 */
namespace Velteto.Maui.Controls
{
    /// <summary>
    /// Being static, the class cannot be instantiated. Each field is static readonly, so only its
    /// initialiser here can assign it; other code can read it but cannot replace it. With no
    /// explicit static constructor, the runtime may run these initialisers at any point before the
    /// first field read, and it runs all of them together, so the first access builds every colour
    /// in the class, not just the one asked for.
    /// </summary>
    public static class OColors
    {
        #region Tangerine

        /// <summary>
        /// Suffix 0 is the darkest Tangerine shade and 110 the lightest. Each literal reads as
        /// 0xAARRGGBB, so 0xFF270E00 gives alpha 255, red 39, green 14 and blue 0. Alpha is 0xFF in
        /// every literal in the class, so no field is translucent.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Tangerine0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF270E00);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3B1600);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4D1C00);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF632501);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF782C01);
        /// <summary>
        /// From 0 to 50 the channels grow together and keep about the same ratio. Here red is 0x8C
        /// = 140 and green 0x34 = 52, while Tangerine50 has red 240 and green 90, and both 140/240
        /// and 52/90 come to about 0.58.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Tangerine25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF8C3401);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine30 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA03B01);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine35 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB44302);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine40 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC84B02);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine45 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDC5202);
        /// <summary>
        /// Tangerine50 closes the dark half. From Tangerine0 red rises by about 20 per step, 0x27,
        /// 0x3B, 0x4D, 0x63 and on to 0xF0 = 240 here, which is the largest red the family reaches
        /// before the light half starts.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Tangerine50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF05A03);
        /// <summary>
        /// Above 50 the rule changes: the channels move toward 255 instead of keeping their ratio.
        /// Blue goes 0x03, 0x0D, 0x21, 0x35, about 20 per step after the first, while red closes in
        /// on 0xFF, so higher suffixes lean toward white rather than growing more saturated.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Tangerine55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFA640D);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFB7121);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFB7E35);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFB8A49);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFC975D);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFCA471);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFCB185);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFCBE9A);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFDCBAE);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFDD7C2);
        public static readonly Microsoft.Maui.Graphics.Color Tangerine105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFDE4D6);
        /// <summary>
        /// Red reaches 0xFF = 255 here, the top of an 8-bit channel. Between Tangerine105 and this
        /// field only green and blue still rise, from 0xE4 to 0xF1 and from 0xD6 to 0xEA.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Tangerine110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFFF1EA);

        #endregion

        #region Brimstone

        /// <summary>
        /// Brimstone spans the same 0 to 110 range as Tangerine, 23 fields in all. Red and green
        /// stay close and blue stays near zero in the dark half, so 0xFF262301 gives red 38, green
        /// 35 and blue 1.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Brimstone0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF262301);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3A3501);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4D4702);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF615903);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF756B04);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF887D05);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF9C8F06);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone35 = Microsoft.Maui.Graphics.Color.FromUint(0xFFAFA106);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone40 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC3B307);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone45 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD6C508);
        /// <summary>
        /// Red and green both rise by about 20 per step from Brimstone0: red goes 0x26, 0x3A, 0x4D,
        /// 0x61 and reaches 0xEA = 234 here, with green 0xD7 = 215 just behind it.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Brimstone50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEAD709);
        /// <summary>
        /// VeltetoYellow at the end of the class reads this field. Renaming or removing it breaks
        /// that alias, and moving it below the alias changes what the alias receives.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Brimstone55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4E113);
        /// <summary>
        /// From 55 upward blue rises fastest, 0x13, 0x27, 0x3A, 0x4E, about 19 to 20 per step. Red
        /// moves only one unit at a time and green a few, so the light half pales the shade until
        /// it reaches 0xFDFCEA at suffix 110.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Brimstone60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF5E427);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF6E63A);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF7E94E);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF7EB61);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF8ED75);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF9F088);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFAF29C);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFBF4B0);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFCF7C3);
        public static readonly Microsoft.Maui.Graphics.Color Brimstone105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFCF9D7);
        /// <summary>
        /// Brimstone stops at 110, but Coal below runs on to 115. A caller that loops over or maps
        /// suffixes across families cannot assume every family ends at the same suffix.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Brimstone110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFDFCEA);
        #endregion

        #region Coal

        /// <summary>
        /// Coal is a grey ramp. Every Coal literal has equal red, green and blue bytes, so these
        /// fields carry no hue, and 0xFF090909 gives 9 in each channel.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Coal0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF090909);
        public static readonly Microsoft.Maui.Graphics.Color Coal5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF131313);
        public static readonly Microsoft.Maui.Graphics.Color Coal10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF1F1F1F);
        public static readonly Microsoft.Maui.Graphics.Color Coal15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF282828);
        public static readonly Microsoft.Maui.Graphics.Color Coal20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF323232);
        public static readonly Microsoft.Maui.Graphics.Color Coal25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3C3C3C);
        public static readonly Microsoft.Maui.Graphics.Color Coal30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF464646);
        public static readonly Microsoft.Maui.Graphics.Color Coal35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF515151);
        public static readonly Microsoft.Maui.Graphics.Color Coal40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5B5B5B);
        public static readonly Microsoft.Maui.Graphics.Color Coal45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF656565);
        /// <summary>
        /// Unlike the coloured families, Coal has no turning point at 50. The shared channel keeps
        /// rising by about 10 per step straight through: 0x65 = 101 at 45, 0x6F = 111 here and 0x79
        /// = 121 at 55.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Coal50 = Microsoft.Maui.Graphics.Color.FromUint(0xFF6F6F6F);
        public static readonly Microsoft.Maui.Graphics.Color Coal55 = Microsoft.Maui.Graphics.Color.FromUint(0xFF797979);
        public static readonly Microsoft.Maui.Graphics.Color Coal60 = Microsoft.Maui.Graphics.Color.FromUint(0xFF848484);
        public static readonly Microsoft.Maui.Graphics.Color Coal65 = Microsoft.Maui.Graphics.Color.FromUint(0xFF8E8E8E);
        public static readonly Microsoft.Maui.Graphics.Color Coal70 = Microsoft.Maui.Graphics.Color.FromUint(0xFF989898);
        public static readonly Microsoft.Maui.Graphics.Color Coal75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA2A2A2);
        public static readonly Microsoft.Maui.Graphics.Color Coal80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFACACAC);
        public static readonly Microsoft.Maui.Graphics.Color Coal85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB7B7B7);
        public static readonly Microsoft.Maui.Graphics.Color Coal90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC1C1C1);
        public static readonly Microsoft.Maui.Graphics.Color Coal95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCBCBCB);
        public static readonly Microsoft.Maui.Graphics.Color Coal100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD5D5D5);
        public static readonly Microsoft.Maui.Graphics.Color Coal105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDFDFDF);
        public static readonly Microsoft.Maui.Graphics.Color Coal110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEAEAEA);
        /// <summary>
        /// Coal115 is the only field with suffix 115, which gives Coal 24 shades against 23 in
        /// every other family. Its channel value, 0xF4 = 244, is still below 255, so even the
        /// lightest Coal is not pure white.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Coal115 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4F4F4);
        #endregion

        #region FrenchBlue
        /// <summary>
        /// Blue is the largest channel in every FrenchBlue shade. Here 0xFF031324 gives blue 0x24 =
        /// 36, green 19 and red 3.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF031324);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF051E36);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF092949);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF0A325A);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF0C3C6D);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF0E467F);
        /// <summary>
        /// Through the dark half blue rises by about 18 per step, 0x24, 0x36, 0x49, 0x5A, 0x6D,
        /// 0x7F, and reaches 0x91 = 145 here. Red and green grow more slowly, so the shade deepens
        /// without losing its blue lead.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF105191);
        /// <summary>
        /// VeltetoBlue at the end of the class reads this field. For example, 0xFF11569A gives
        /// alpha 255, red 0x11 = 17, green 0x56 = 86 and blue 0x9A = 154. Changing this value also
        /// changes VeltetoBlue. Moving this field below the alias changes what the alias receives.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF11569A);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF1465B6);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF176FC8);
        /// <summary>
        /// At 50 blue reaches 0xDA = 218. From 55 onward red and green rise by about 18 per step
        /// (red goes 0x23, 0x35, 0x47), while blue only edges up from 0xE4 toward 0xFC, which moves
        /// the higher suffixes toward white.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue50 = Microsoft.Maui.Graphics.Color.FromUint(0xFF1979DA);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue55 = Microsoft.Maui.Graphics.Color.FromUint(0xFF2384E4);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue60 = Microsoft.Maui.Graphics.Color.FromUint(0xFF358EE6);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue65 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4798E9);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue70 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5AA2EB);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue75 = Microsoft.Maui.Graphics.Color.FromUint(0xFF6CACED);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue80 = Microsoft.Maui.Graphics.Color.FromUint(0xFF7EB7EF);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue85 = Microsoft.Maui.Graphics.Color.FromUint(0xFF90C1F1);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA3CBF3);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB5D5F5);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC7DFF8);
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD9EAFA);
        /// <summary>
        /// The lightest FrenchBlue, 0xFFECF4FC, keeps blue first, then green, then red: 252, 244
        /// and 236. Even this near-white still reads as a blue tint rather than as grey.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchBlue110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFECF4FC);
        #endregion

        #region FrenchLime
        /// <summary>
        /// Green is the largest channel in every FrenchLime shade, with red second and blue lowest.
        /// For example, 0xFF152403 gives red 21, green 36 and blue 3.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF152403);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF203605);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF2B4807);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF365B09);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF416D0B);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4C800D);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF57920F);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF62A411);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF6AB313);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF78C915);
        /// <summary>
        /// FrenchLime50, 0xFF83DB17, has the family's highest green in the dark half, 219. Past
        /// this point green rises only about 2 per step (0xE6, 0xE8, 0xEA), while blue climbs by
        /// about 18, which washes the shade out toward 0xF5FCEC at 110.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime50 = Microsoft.Maui.Graphics.Color.FromUint(0xFF83DB17);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime55 = Microsoft.Maui.Graphics.Color.FromUint(0xFF8DE622);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime60 = Microsoft.Maui.Graphics.Color.FromUint(0xFF97E834);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA0EA46);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFAAEC59);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB3EE6B);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFBCF07D);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC6F290);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCFF4A2);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD8F6B5);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE2F8C7);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEBFAD9);
        public static readonly Microsoft.Maui.Graphics.Color FrenchLime110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF5FCEC);
        #endregion

        #region Pomegranate
        /// <summary>
        /// Red stays far above green and blue in every Pomegranate shade, and blue stays just above
        /// green throughout. Here 0xFF240307 gives red 36, green 3 and blue 7.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF240307);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF37050A);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF49060E);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5C0812);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF6E0A16);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF810C1A);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF940E1D);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate35 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA61021);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate40 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB91125);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate45 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCB1329);
        /// <summary>
        /// From Pomegranate0 to here red grows by about 18 to 19 per step, from 0x24 = 36 to 0xDE =
        /// 222. Green and blue grow in proportion, from 3 and 7 up to 0x15 = 21 and 0x2C = 44.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDE152C);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE81F37);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEA3247);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEC4458);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFED5768);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEF6979);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF17C8A);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF38F9A);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF5A1AB);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF7B4BC);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF8C6CC);
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFAD9DD);
        /// <summary>
        /// The lightest Pomegranate, 0xFFFCEBED, keeps blue at 237, just above green at 235. The
        /// blue-over-green order therefore holds at both ends of the family.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Pomegranate110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFCEBED);
        #endregion

        #region RoyalPlum
        /// <summary>
        /// Each RoyalPlum shade has blue first, then red, with green lowest. Here 0xFF190126 gives
        /// red 25, green 1 and blue 38.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF190126);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF270239);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF34034C);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF41055F);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4E0673);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5C0786);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF690899);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF7609AD);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF830AC0);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF900BD3);
        /// <summary>
        /// At 50 blue reaches 0xE6 = 230. In the light half blue rises only one or two per step
        /// toward 0xFD, while green climbs fastest, from 0x0C here to 0xEB at 110.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum50 = Microsoft.Maui.Graphics.Color.FromUint(0xFF9E0CE6);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA817F1);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFAF2AF2);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB841F3);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFBD50F4);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC564F5);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCC77F6);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD38AF7);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDA9EF8);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE1B1FA);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE8C4FB);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF0D7FC);
        public static readonly Microsoft.Maui.Graphics.Color RoyalPlum110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF7EBFD);
        #endregion

        #region Slate
        /// <summary>
        /// Slate is a grey with a slight blue lean: in every shade red is the smallest channel and
        /// blue the largest, and the gap is small. For example, 0xFF111316 gives 17, 19 and 22.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Slate0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF111316);
        public static readonly Microsoft.Maui.Graphics.Color Slate5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF191D22);
        public static readonly Microsoft.Maui.Graphics.Color Slate10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF22272E);
        public static readonly Microsoft.Maui.Graphics.Color Slate15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF2B3139);
        public static readonly Microsoft.Maui.Graphics.Color Slate20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF353C46);
        public static readonly Microsoft.Maui.Graphics.Color Slate25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3C4550);
        public static readonly Microsoft.Maui.Graphics.Color Slate30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF454F5C);
        public static readonly Microsoft.Maui.Graphics.Color Slate35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4E5968);
        public static readonly Microsoft.Maui.Graphics.Color Slate40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF576373);
        public static readonly Microsoft.Maui.Graphics.Color Slate45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5F6D7F);
        /// <summary>
        /// Like Coal and unlike the saturated families, Slate has no bend at 50. All three channels
        /// keep rising steadily through this point, from 0x68778B here to 0x728195 at 55.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Slate50 = Microsoft.Maui.Graphics.Color.FromUint(0xFF68778B);
        public static readonly Microsoft.Maui.Graphics.Color Slate55 = Microsoft.Maui.Graphics.Color.FromUint(0xFF728195);
        public static readonly Microsoft.Maui.Graphics.Color Slate60 = Microsoft.Maui.Graphics.Color.FromUint(0xFF7E8B9E);
        public static readonly Microsoft.Maui.Graphics.Color Slate65 = Microsoft.Maui.Graphics.Color.FromUint(0xFF8A96A6);
        public static readonly Microsoft.Maui.Graphics.Color Slate70 = Microsoft.Maui.Graphics.Color.FromUint(0xFF95A0AF);
        public static readonly Microsoft.Maui.Graphics.Color Slate75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA1AAB8);
        public static readonly Microsoft.Maui.Graphics.Color Slate80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFADB5C1);
        public static readonly Microsoft.Maui.Graphics.Color Slate85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB8BFC9);
        public static readonly Microsoft.Maui.Graphics.Color Slate90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC4CAD2);
        public static readonly Microsoft.Maui.Graphics.Color Slate95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCFD4DB);
        public static readonly Microsoft.Maui.Graphics.Color Slate100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDBDFE4);
        public static readonly Microsoft.Maui.Graphics.Color Slate105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE7E9EC);
        /// <summary>
        /// Slate110, 0xFFF2F4F5, narrows the red-to-blue gap to 3 (242 against 245), so the
        /// lightest Slate is close to neutral. It is nearly as bright as Coal115 at 0xF4F4F4.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Slate110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF2F4F5);
        #endregion

        #region Caffecino
        /// <summary>
        /// In every Caffecino shade red is largest, then green, then blue. Here 0xFF1D170C gives
        /// 29, 23 and 12.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Caffecino0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF1D170C);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF2B2212);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3A2D18);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF48391E);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF564424);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF634E29);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF735B30);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF816636);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF90713C);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF9E7C42);
        /// <summary>
        /// Through the dark half red rises by about 13 to 16 per step and reaches 0xAD = 173 here.
        /// In the light half blue then rises fastest, from 0x52 at 55 to 0xF1 at 110, which pulls
        /// the three channels together.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Caffecino50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFAD8848);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB79252);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFBD9B61);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC3A46F);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC9AD7E);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCFB68C);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD5BF9A);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDBC8A9);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE1D2B7);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE7DBC5);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEDE4D4);
        public static readonly Microsoft.Maui.Graphics.Color Caffecino105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF3EDE2);
        /// <summary>
        /// At 110 the channels lie within 8 of each other (249, 246 and 241), compared with a
        /// spread of 17 at suffix 0 (29 against 12). That narrowing is how this family's light end
        /// approaches white.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Caffecino110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF9F6F1);
        #endregion

        #region PinkPanther
        /// <summary>
        /// In every PinkPanther shade red comes first, blue second and green lowest. Here
        /// 0xFF280119 gives red 40, green 1 and blue 25.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF280119);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3C0225);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF500232);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF63033E);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF77034B);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF8B0457);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF9F0464);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther35 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB30570);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther40 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC7057D);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther45 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDB0689);
        /// <summary>
        /// Red 0xEF = 239 here follows steps of about 20 from suffix 0: 0x28, 0x3C, 0x50, 0x63 and
        /// onward, with blue rising in proportion. From 55 upward red holds between 0xF9 and 0xFE
        /// while green climbs by 20 per step, 0x10, 0x24, 0x38 and so on.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEF0696);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF910A0);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF924A8);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFA38B0);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFA4CB8);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFB60BF);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFB74C7);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFC88CF);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFC9CD7);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFDAFDF);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFDC3E7);
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFED7EF);
        /// <summary>
        /// PinkPanther110, 0xFFFEEBF7, keeps red at 0xFE, not 0xFF. Red has stayed between 0xF9 and
        /// 0xFE since suffix 55, so the light half comes from raising green and blue alone.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color PinkPanther110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFEEBF7);
        #endregion

        #region Kermit
        /// <summary>
        /// Each Kermit shade has green first, red second and blue lowest. Here 0xFF1E2602 gives 30,
        /// 38 and 2 for red, green and blue.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Kermit0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF1E2602);
        public static readonly Microsoft.Maui.Graphics.Color Kermit5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF2D3A04);
        public static readonly Microsoft.Maui.Graphics.Color Kermit10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF3C4D05);
        public static readonly Microsoft.Maui.Graphics.Color Kermit15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4B6006);
        public static readonly Microsoft.Maui.Graphics.Color Kermit20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5A7307);
        public static readonly Microsoft.Maui.Graphics.Color Kermit25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF698609);
        public static readonly Microsoft.Maui.Graphics.Color Kermit30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF78990A);
        public static readonly Microsoft.Maui.Graphics.Color Kermit35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF83A60B);
        public static readonly Microsoft.Maui.Graphics.Color Kermit40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF96C00C);
        public static readonly Microsoft.Maui.Graphics.Color Kermit45 = Microsoft.Maui.Graphics.Color.FromUint(0xFFA5D30D);
        /// <summary>
        /// Kermit and FrenchLime share the same channel order, so the difference between them is
        /// how close red comes to green. At suffix 50 the values are 180 against 230 here, but 131
        /// against 219 in FrenchLime.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Kermit50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFB4E60F);
        public static readonly Microsoft.Maui.Graphics.Color Kermit55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFBEF019);
        public static readonly Microsoft.Maui.Graphics.Color Kermit60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC3F22C);
        public static readonly Microsoft.Maui.Graphics.Color Kermit65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC9F33F);
        public static readonly Microsoft.Maui.Graphics.Color Kermit70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFCEF452);
        public static readonly Microsoft.Maui.Graphics.Color Kermit75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD4F566);
        public static readonly Microsoft.Maui.Graphics.Color Kermit80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD9F679);
        public static readonly Microsoft.Maui.Graphics.Color Kermit85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFDFF88C);
        public static readonly Microsoft.Maui.Graphics.Color Kermit90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE4F99F);
        public static readonly Microsoft.Maui.Graphics.Color Kermit95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFE9FAB2);
        public static readonly Microsoft.Maui.Graphics.Color Kermit100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEFFBC5);
        public static readonly Microsoft.Maui.Graphics.Color Kermit105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4FDD9);
        public static readonly Microsoft.Maui.Graphics.Color Kermit110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFAFEEC);
        #endregion

        #region Curacao
        /// <summary>
        /// Green and blue are equal in every Curacao shade, and red stays near zero in the dark
        /// half. Here 0xFF012828 gives red 1 and 40 in each of the other two channels.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Curacao0 = Microsoft.Maui.Graphics.Color.FromUint(0xFF012828);
        public static readonly Microsoft.Maui.Graphics.Color Curacao5 = Microsoft.Maui.Graphics.Color.FromUint(0xFF013C3C);
        public static readonly Microsoft.Maui.Graphics.Color Curacao10 = Microsoft.Maui.Graphics.Color.FromUint(0xFF015050);
        public static readonly Microsoft.Maui.Graphics.Color Curacao15 = Microsoft.Maui.Graphics.Color.FromUint(0xFF026464);
        public static readonly Microsoft.Maui.Graphics.Color Curacao20 = Microsoft.Maui.Graphics.Color.FromUint(0xFF027979);
        public static readonly Microsoft.Maui.Graphics.Color Curacao25 = Microsoft.Maui.Graphics.Color.FromUint(0xFF028D8D);
        public static readonly Microsoft.Maui.Graphics.Color Curacao30 = Microsoft.Maui.Graphics.Color.FromUint(0xFF02A1A1);
        public static readonly Microsoft.Maui.Graphics.Color Curacao35 = Microsoft.Maui.Graphics.Color.FromUint(0xFF03B5B5);
        public static readonly Microsoft.Maui.Graphics.Color Curacao40 = Microsoft.Maui.Graphics.Color.FromUint(0xFF03C9C9);
        public static readonly Microsoft.Maui.Graphics.Color Curacao45 = Microsoft.Maui.Graphics.Color.FromUint(0xFF03DDDD);
        /// <summary>
        /// Green and blue rise by 20 per step from 0x28 to 0xF1 = 241 here. Past 50 they hold
        /// between 0xFB and 0xFF and only red rises, about 20 per step from 0x0E to 0xEB, which
        /// lightens the shade without changing the balance between green and blue.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Curacao50 = Microsoft.Maui.Graphics.Color.FromUint(0xFF04F1F1);
        public static readonly Microsoft.Maui.Graphics.Color Curacao55 = Microsoft.Maui.Graphics.Color.FromUint(0xFF0EFBFB);
        public static readonly Microsoft.Maui.Graphics.Color Curacao60 = Microsoft.Maui.Graphics.Color.FromUint(0xFF22FCFC);
        public static readonly Microsoft.Maui.Graphics.Color Curacao65 = Microsoft.Maui.Graphics.Color.FromUint(0xFF36FCFC);
        public static readonly Microsoft.Maui.Graphics.Color Curacao70 = Microsoft.Maui.Graphics.Color.FromUint(0xFF4AFCFC);
        public static readonly Microsoft.Maui.Graphics.Color Curacao75 = Microsoft.Maui.Graphics.Color.FromUint(0xFF5EFDFD);
        public static readonly Microsoft.Maui.Graphics.Color Curacao80 = Microsoft.Maui.Graphics.Color.FromUint(0xFF72FDFD);
        public static readonly Microsoft.Maui.Graphics.Color Curacao85 = Microsoft.Maui.Graphics.Color.FromUint(0xFF86FDFD);
        public static readonly Microsoft.Maui.Graphics.Color Curacao90 = Microsoft.Maui.Graphics.Color.FromUint(0xFF9BFDFD);
        public static readonly Microsoft.Maui.Graphics.Color Curacao95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFAFFEFE);
        public static readonly Microsoft.Maui.Graphics.Color Curacao100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFC3FEFE);
        public static readonly Microsoft.Maui.Graphics.Color Curacao105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFD7FEFE);
        /// <summary>
        /// Curacao110 reaches 0xFF = 255 in both green and blue, the top of an 8-bit channel. A
        /// lighter shade that kept green and blue equal could only come from raising red further.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color Curacao110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFEBFFFF);
        #endregion

        #region TequilaSunrise
        /// <summary>
        /// TequilaSunrise follows a different rule from the families above. Red stays high (0xF1 to
        /// 0xFF) and blue stays low in all 23 shades, while green climbs about 6 per step, so
        /// suffix 0 is not a near-black shade and the suffix moves along hue rather than from dark
        /// to light.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise0 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF65B00);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise5 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF16105);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise10 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF16705);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise15 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF26D06);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise20 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF27407);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise25 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF27A08);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise30 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF28008);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise35 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF28609);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise40 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF28C0A);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise45 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF3920B);
        /// <summary>
        /// A worked step: green here is 0x98 = 152, which is 6 above 0x92 = 146 at suffix 45 and 7
        /// below 0x9F = 159 at 55. The 6-to-7-unit step holds across the midpoint, so this family
        /// has no bend at 50.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise50 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF3980B);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise55 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF39F0C);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise60 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF3A50D);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise65 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF3AB0D);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise70 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4B10E);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise75 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4B70F);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise80 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4BD10);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise85 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4C310);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise90 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4C911);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise95 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF4D012);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise100 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF5D613);
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise105 = Microsoft.Maui.Graphics.Color.FromUint(0xFFF5DC13);
        /// <summary>
        /// The final step is larger than the others. Green jumps from 0xDC at 105 to 0xEE here, red
        /// from 0xF5 to 0xFF, and blue falls from 0x13 to 0, so interpolating between 105 and 110
        /// will not follow the spacing of the earlier shades.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color TequilaSunrise110 = Microsoft.Maui.Graphics.Color.FromUint(0xFFFFEE00);
        #endregion
        /// <summary>
        /// This alias must stay below FrenchBlue35. Static field initializers run in textual order.
        /// If this line came first, it would copy FrenchBlue35 before that field was set, and
        /// VeltetoBlue would stay null. It takes whatever FrenchBlue35 holds when this line runs,
        /// so changing that shade also changes this colour.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color VeltetoBlue = FrenchBlue35;
        /// <summary>
        /// Unlike the aliases on either side, VeltetoRed uses its own literal, 0xFFBB1326 (red 187,
        /// green 19, blue 38). That value matches no Pomegranate field, not even the close
        /// Pomegranate40 at 0xFFB91125. So editing that family leaves VeltetoRed unchanged, and
        /// this line's place in the order has no effect on its value.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color VeltetoRed = Microsoft.Maui.Graphics.Color.FromUint(0xFFBB1326);
        /// <summary>
        /// Like VeltetoBlue, this alias must stay below the field it reads, Brimstone55. If it
        /// were placed above, it would receive null, because static initializers run in the order
        /// they appear.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color VeltetoYellow = Brimstone55;
        /// <summary>
        /// RubyRooster sits outside every region and family and has its own literal, 0xFFEA0303
        /// (red 234, green and blue 3). Nothing in the class reads it, so its position after the
        /// aliases does not affect initialisation order.
        /// </summary>
        public static readonly Microsoft.Maui.Graphics.Color RubyRooster = Microsoft.Maui.Graphics.Color.FromUint(0xFFEA0303);
    }
}
