using UnityEngine;

namespace CarVisual
{
    /// <summary>
    /// The car's look as one component: its paint component, the visual settings that paint reads,
    /// and applying a preset (paint, wheel paint and decal set) to the car.
    /// </summary>
    public class CarVisual : MonoBehaviour
    {
        public CarPaint carPaint
        {
            get { return GetComponentInChildren<CarPaint>(true); }
        }

        public CarVisualSettings settings
        {
            get { return carPaint.Settings; }
        }

        /// <summary>
        /// An unknown preset id leaves the selected paint, wheel paint and decals as they are.
        /// </summary>
        public void ApplyPreset(int presetId)
        {
            CarVisualPreset preset = settings.GetPresetById(presetId);
            if (preset != null)
            {
                settings.PaintId = preset.PaintId;
                settings.WheelPaintId = preset.WheelPaintId;
                settings.DecalsId = preset.DecalSetId;
            }
            ApplySettings();
        }

        public void ApplySettings()
        {
            carPaint.Validate(CarPaint.ValidateAll);
            CarWheels wheels = GetComponentInChildren<CarWheels>(true);
            if (wheels != null)
            {
                wheels.SetRims(settings.WheelPaint.RimId);
                wheels.SetColor(settings.WheelPaint.Color);
            }
        }
    }
}
