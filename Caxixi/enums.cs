/*
 * Labels each instrument sound with an image file and a display text through attributes, which are
 * read back by reflection on the enum member rather than kept in parallel tables.
 * ImageFileAttribute stores one file name given at construction and exposes it read-only through
 * ImageFile. InstrumentSound numbers its members in declaration order from eNone = 0, and several
 * sounds share one image, such as the two guiro or four tom variants.
 */
using System;

namespace Caxixi
{
    /// <summary>
    /// AllowMultiple = false makes a second [ImageFile] on the same member a compile error, so each
    /// member has at most one image.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ImageFileAttribute : Attribute
    {
        private string imageFile;

        /// <summary>
        /// The name is stored exactly as given.
        /// </summary>
        public ImageFileAttribute(string file)
        {
            this.imageFile = file;
        }

        public string ImageFile
        {
            get
            {
                return imageFile;
            }
        }
    }

    public enum InstrumentSound
    {
        /// <summary>
        /// As the zero value, eNone is what an unassigned InstrumentSound field holds.
        /// </summary>
        [@ImageFile("none.png")]
        [Description("None")]
        eNone,
        #region Samba Instruments
        [@ImageFile("instr_sel_caxixi.png")]
        [Description("Caxixi")]
        eCaxixi,

        [@ImageFile("instr_sel_cabasa.png")]
        [Description("Cabasa")]
        eCabasa,

        [@ImageFile("instr_sel_maracas.png")]
        [Description("Maracas")]
        eMaracas,

        [@ImageFile("instr_sel_shaker.png")]
        [Description("Shaker")]
        eShaker,

        [@ImageFile("instr_sel_sleighbell.png")]
        [Description("Sleigh Bell")]
        eSleighBell,

        [@ImageFile("instr_sel_tambourine.png")]
        [Description("Tambourine")]
        eTambourine,

        [@ImageFile("instr_sel_castanet.png")]
        [Description("Castanet")]
        eCastanet,

        [@ImageFile("instr_sel_claves.png")]
        [Description("Claves")]
        eClaves,

        [@ImageFile("instr_sel_guiro.png")]
        [Description("Guiro Long")]
        eGuiroLong,

        /// <summary>
        /// Image files are per instrument, not per sound, so a lookup from a file name back to a
        /// sound can match several members.
        /// </summary>
        [@ImageFile("instr_sel_guiro.png")]
        [Description("Guiro Short")]
        eGuiroShort,

        [@ImageFile("instr_sel_vibraSlap.png")]
        [Description("VibraSlap")]
        eVibraSlap,

        [@ImageFile("instr_sel_woodblock.png")]
        [Description("Woodblock")]
        eWoodblock,

        [@ImageFile("instr_sel_agogo.png")]
        [Description("Agogo Lo")]
        eAgogoLo,

        [@ImageFile("instr_sel_agogo.png")]
        [Description("Agogo Hi")]
        eAgogoHi,

        [@ImageFile("instr_sel_triangle.png")]
        [Description("Triangle")]
        eTriangle,

        [@ImageFile("instr_sel_largegong.png")]
        [Description("Large Gong")]
        eLargeGong,

        [@ImageFile("instr_sel_cuica.png")]
        [Description("Cuica Hi")]
        eCuicaHi,

        [@ImageFile("instr_sel_cuica.png")]
        [Description("Cuica Lo")]
        eCuicaLo,

        [@ImageFile("instr_sel_sambawhistle.png")]
        [Description("Whistle Long")]
        eSambaWhistleLong,

        [@ImageFile("instr_sel_sambawhistle.png")]
        [Description("Whistle Short")]
        eSambaWhistleShort,

        [@ImageFile("instr_sel_bongo.png")]
        [Description("Bongo Hi")]
        eBongoHi,

        [@ImageFile("instr_sel_bongo.png")]
        [Description("Bongo Lo")]
        eBongoLo,

        [@ImageFile("instr_sel_timbale.png")]
        [Description("Timbale Hi")]
        eTimbaleHi,

        [@ImageFile("instr_sel_timbale.png")]
        [Description("Timbale Lo")]
        eTimbaleLo,

        [@ImageFile("instr_sel_timbale.png")]
        [Description("Timbale Side")]
        eTimbaleSd,

        [@ImageFile("instr_sel_conga.png")]
        [Description("Conga HiMute")]
        eCongaHiMt,

        [@ImageFile("instr_sel_conga.png")]
        [Description("Conga HiOpen")]
        eCongaHiOp,

        [@ImageFile("instr_sel_conga.png")]
        [Description("Conga LoOpen")]
        eCongaLoOp,

        [@ImageFile("instr_sel_conga.png")]
        [Description("Conga HiSlap")]
        eCongaHiSlap,

        [@ImageFile("instr_sel_surdo.png")]
        [Description("Surdo Mute")]
        eSurdoMt,

        [@ImageFile("instr_sel_surdo.png")]
        [Description("Surdo Open")]
        eSurdoOp,

        [@ImageFile("instr_sel_tabla.png")]
        [Description("Tabla-L Slide")]
        eTablaBaayanSlide,

        [@ImageFile("instr_sel_tabla.png")]
        [Description("Tabla-R Open")]
        eTablaDaayanOpen,

        [@ImageFile("instr_sel_tabla.png")]
        [Description("Tabla-R Center")]
        eTablaDaayanCenter,

        /// <summary>
        /// Labels and member names differ here and for eBass ("Kick"): the Description text is what
        /// users see, while the name is what code refers to.
        /// </summary>
        [@ImageFile("instr_sel_tabla.png")]
        [Description("Tabla-R Slap")]
        eTablaDaayanMute,

        // Drum Kit
        [@ImageFile("instr_sel_kick.png")]
        [Description("Kick")]
        eBass,

        [@ImageFile("instr_sel_snare.png")]
        [Description("Snare")]
        eSnare,

        [@ImageFile("instr_sel_hihat.png")]
        [Description("HiHat Close")]
        eHiHatClosed2,

        [@ImageFile("instr_sel_hihat.png")]
        [Description("HiHat Open")]
        eHiHatOpen2,

        [@ImageFile("instr_sel_cowbell.png")]
        [Description("Cowbell")]
        eCowbell,

        [@ImageFile("instr_sel_rim.png")]
        [Description("Rim Shot")]
        eRim,

        [@ImageFile("instr_sel_crossstick.png")]
        [Description("Cross Stick")]
        eCrossStick,

        [@ImageFile("instr_sel_clap.png")]
        [Description("Clap")]
        eClap,

        [@ImageFile("instr_sel_tom.png")]
        [Description("Tom 1")]
        eTom1,

        [@ImageFile("instr_sel_tom.png")]
        [Description("Tom 2")]
        eTom2,

        [@ImageFile("instr_sel_tom.png")]
        [Description("Tom 3")]
        eTom3,

        [@ImageFile("instr_sel_tom.png")]
        [Description("Tom 4")]
        eTom4,

        [@ImageFile("instr_sel_crashcymbal.png")]
        [Description("Cymbal Crash")]
        eCrashCymbal1,

        /// <summary>
        /// eRideCymbal1 is 49, so values run unbroken into the pinned eTing = 50; a sound added
        /// above the metronome entries would take 50, the same value as eTing.
        /// </summary>
        [@ImageFile("instr_sel_crashcymbal.png")]
        [Description("Cymbal Ride")]
        eRideCymbal1,
        #endregion

        // metronome sounds skip to 50
        [@ImageFile("none.png")]
        [Description("Metronome Ting")]
        eTing = 50,

        /// <summary>
        /// Metronome sounds reuse none.png, the image of eNone.
        /// </summary>
        [@ImageFile("none.png")]
        [Description("Metronome Tick")]
        eTick = 51,
        /// <summary>
        /// Not a sound and carries no attributes: its value, 52, counts the members 0 through 51,
        /// so reflection lookups for an image or label find nothing here.
        /// </summary>
        eNumSounds
    }
}
