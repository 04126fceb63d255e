/*
 * Maps each audio cue to the path of its clip under a Resources folder, which AudioManager passes
 * to Resources.Load and uses as the clip cache's lookup key. Paths are built by choosing a
 * category folder (SFX, Music or Voices) and a group subfolder per cue, then prefixing a shared
 * root. Every call builds its string afresh; there is no state.
 */
using System;

namespace CosmoLift.Audio
{
    public static class AudioClipCatalog
    {
        /// <summary>
        /// Shared prefix for every returned path; renaming the folder that holds the clips means
        /// changing only this value.
        /// </summary>
        private const string Root = "CosmoLiftAudio/";

        /// <summary>
        /// Resolves a cue to a path relative to a Resources folder, without extension, as
        /// Resources.Load expects.
        /// </summary>
        public static string GetResourcePath(AudioCue cue)
        {
            // Any cue value without a case here, such as a new enum member not added below or an
            // integer cast to AudioCue, reaches the discard arm and throws
            // ArgumentOutOfRangeException instead of returning a path.
            string relativePath = cue switch
            {
                AudioCue.UIButtonClick => "SFX/UI/UIButtonClick",
                AudioCue.HandbookChapterTurn => "SFX/UI/HandbookChapterTurn",
                AudioCue.HandbookPageTurn => "SFX/UI/HandbookPageTurn",
                AudioCue.ElevatorDoorOpen => "SFX/Elevator/ElevatorDoorOpen",
                AudioCue.ElevatorDoorClose => "SFX/Elevator/ElevatorDoorClose",
                AudioCue.ElevatorFloorButton => "SFX/Elevator/ElevatorFloorButton",
                AudioCue.VisitorEnter => "SFX/Elevator/VisitorEnter",
                AudioCue.ShiftResults => "SFX/Elevator/ShiftResults",
                AudioCue.Newspaper => "SFX/AfterShift/Newspaper",
                AudioCue.AfterShiftStinger => "SFX/AfterShift/AfterShiftStinger",
                AudioCue.ElevatorTrack01 => "Music/Elevator/ElevatorTrack01",
                AudioCue.ElevatorTrack02 => "Music/Elevator/ElevatorTrack02",
                AudioCue.ElevatorTrack03 => "Music/Elevator/ElevatorTrack03",
                AudioCue.ElevatorTrack04 => "Music/Elevator/ElevatorTrack04",
                AudioCue.ElevatorTrack05 => "Music/Elevator/ElevatorTrack05",
                AudioCue.ElevatorTrack06 => "Music/Elevator/ElevatorTrack06",
                AudioCue.ElevatorTrack07 => "Music/Elevator/ElevatorTrack07",
                AudioCue.NightAfterShift => "Music/Night/NightAfterShift",
                AudioCue.MetamorphSpeak => "Voices/Metamorph/MetamorphSpeak",
                AudioCue.MetamorphThink => "Voices/Metamorph/MetamorphThink",
                AudioCue.MetamorphHappy => "Voices/Metamorph/MetamorphHappy",
                AudioCue.MetamorphSad => "Voices/Metamorph/MetamorphSad",
                AudioCue.VaahiAngry => "Voices/Vaahi/VaahiAngry",
                AudioCue.VaahiAngrySad => "Voices/Vaahi/VaahiAngrySad",
                AudioCue.VaahiRoar => "Voices/Vaahi/VaahiRoar",
                AudioCue.VaahiMocking => "Voices/Vaahi/VaahiMocking",
                AudioCue.VaahiLaugh => "Voices/Vaahi/VaahiLaugh",
                AudioCue.VaahiSad => "Voices/Vaahi/VaahiSad",
                AudioCue.MechanidSpeak01 => "Voices/Mechanid/MechanidSpeak01",
                AudioCue.MechanidSpeak02 => "Voices/Mechanid/MechanidSpeak02",
                AudioCue.MechanidSad => "Voices/Mechanid/MechanidSad",
                AudioCue.MechanidPrint => "Voices/Mechanid/MechanidPrint",
                AudioCue.MechanidEncouraged => "Voices/Mechanid/MechanidEncouraged",
                AudioCue.MechanidConfused => "Voices/Mechanid/MechanidConfused",
                AudioCue.MechanidHate => "Voices/Mechanid/MechanidHate",
                AudioCue.MechanidHappy => "Voices/Mechanid/MechanidHappy",
                AudioCue.MechanidAngry => "Voices/Mechanid/MechanidAngry",
                AudioCue.BrainEaterThink => "Voices/BrainEater/BrainEaterThink",
                AudioCue.BrainEaterSpeak => "Voices/BrainEater/BrainEaterSpeak",
                AudioCue.BrainEaterSad => "Voices/BrainEater/BrainEaterSad",
                AudioCue.BrainEaterHappy => "Voices/BrainEater/BrainEaterHappy",
                AudioCue.FemaleSpeak01 => "Voices/Human/FemaleSpeak01",
                AudioCue.FemaleSpeak02 => "Voices/Human/FemaleSpeak02",
                AudioCue.FemaleSpeak03 => "Voices/Human/FemaleSpeak03",
                AudioCue.FemaleHappy01 => "Voices/Human/FemaleHappy01",
                AudioCue.FemaleSad01 => "Voices/Human/FemaleSad01",
                AudioCue.FemaleSad02 => "Voices/Human/FemaleSad02",
                AudioCue.MaleSpeak01 => "Voices/Human/MaleSpeak01",
                AudioCue.MaleHappy01 => "Voices/Human/MaleHappy01",
                AudioCue.MaleHappy02 => "Voices/Human/MaleHappy02",
                AudioCue.MaleHappy03 => "Voices/Human/MaleHappy03",
                AudioCue.MaleSad01 => "Voices/Human/MaleSad01",
                AudioCue.MaleSad02 => "Voices/Human/MaleSad02",
                _ => throw new ArgumentOutOfRangeException(nameof(cue), cue, null)
            };

            // Example: AudioCue.ElevatorTrack03 gives "Music/Elevator/ElevatorTrack03", so the
            // result is "CosmoLiftAudio/Music/Elevator/ElevatorTrack03".
            return Root + relativePath;
        }
    }
}
