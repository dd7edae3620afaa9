/*
 * Clamps a window's position and size into configured ranges, each range active only when the
 * viewport resolution meets its condition. cuiStylerCondition decides a match by exact device
 * pixel pairs, by aspect ratio, or by an inclusive-exclusive resolution box. cuiStylerCapper keeps
 * an ordered list of condition and option pairs, filled through the capPosition and capSize
 * builders. calculateRegion caps position first and then size on that result, and apply writes
 * both back to the target, with a flag that makes apply return early while its own writes are
 * under way.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Castle.Units;
using Castle.Utilities;

namespace Castle
{
    //! \brief condition structure - if type is fixed (eg: RATIO_16_9) it will only use the uncommented variables
    public struct cuiStylerCondition
    {
        public Defines.ResolutionType type;
        //! \brief type match only (not resoution). suitable for resolution independent styling
        public bool ignoreResolution;

        public Vector2i resolutionMin; //!< inclusive
        public Vector2i resolutionMax; //!< exclusive

        /// <summary>
        /// The five device types compare exact pixel pairs and never consult the range. Other types
        /// need a type match plus, unless ignoreResolution is set, a range match; types without a
        /// case in matchType always pass the type test, so for them the range alone decides.
        /// </summary>
        public bool match(Vector2i resolution)
        {
            const float tolerance = 0.1f;

            switch(type)
            {
            case Defines.ResolutionType.RATIO_IPHONE1:
            case Defines.ResolutionType.RATIO_IPHONE4:
            case Defines.ResolutionType.RATIO_IPHONE5:
            case Defines.ResolutionType.RATIO_IPAD1:
            case Defines.ResolutionType.RATIO_IPAD3:
                return matchType(resolution);
            default:
                return matchType(resolution) && (ignoreResolution || matchResolution(resolution));
            }
        }

        /// <summary>
        /// Per axis, min is inclusive and max exclusive: min (0,0) and max (1024,768) accept
        /// 1023×767 but reject 1024×600. A condition whose bounds are both zero matches no
        /// resolution here.
        /// </summary>
        private bool matchResolution(Vector2i resolution)
        {
            return resolutionMin.x <= (resolution.x)
            && resolutionMin.y <= (resolution.y)
            && resolution.x < resolutionMax.x
            && resolution.y < resolutionMax.y;
        }

        private bool matchType(Vector2i resolution)
        {
            switch (type)
            {
                // Each device case accepts portrait and landscape orientation.
                case Defines.ResolutionType.RATIO_IPHONE1: return resolution.x == 320 && resolution.y == 480 || resolution.x == 480 && resolution.y == 320;
                case Defines.ResolutionType.RATIO_IPHONE4: return resolution.x == 640 && resolution.y == 960 || resolution.x == 960 && resolution.y == 640;
                case Defines.ResolutionType.RATIO_IPHONE5: return resolution.x == 640 && resolution.y == 1136 || resolution.x == 1136 && resolution.y == 640;
                case Defines.ResolutionType.RATIO_IPAD1: return resolution.x == 768 && resolution.y == 1024 || resolution.x == 1024 && resolution.y == 768;
                case Defines.ResolutionType.RATIO_IPAD3: return resolution.x == 1536 && resolution.y == 2048 || resolution.x == 2048 && resolution.y == 1536;
                // Ratios are compared with exact float equality in either orientation: 1920×1080
                // matches 16:9 because both divisions round the same rational 16/9, while 1366×768
                // does not.
                case Defines.ResolutionType.RATIO_5_4: { float ratio = 5f / 4f; return (float)resolution.x / (float)resolution.y == ratio || (float)resolution.y / (float)resolution.x == ratio; }
                case Defines.ResolutionType.RATIO_4_3: { float ratio = 4f / 3f; return (float)resolution.x / (float)resolution.y == ratio || (float)resolution.y / (float)resolution.x == ratio; }
                case Defines.ResolutionType.RATIO_3_2: { float ratio = 3f / 2f; return (float)resolution.x / (float)resolution.y == ratio || (float)resolution.y / (float)resolution.x == ratio; }
                case Defines.ResolutionType.RATIO_16_9: { float ratio = 16f / 9f; return (float)resolution.x / (float)resolution.y == ratio || (float)resolution.y / (float)resolution.x == ratio; }
                case Defines.ResolutionType.RATIO_16_10: { float ratio = 16f / 10f; return (float)resolution.x / (float)resolution.y == ratio || (float)resolution.y / (float)resolution.x == ratio; }
                // Unlisted types pass the type test unconditionally.
                default: return true;
            }
        }

    };


    //! \brief cui window structure style for resolution capping
    public class cuiStylerCapper : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
    {
        /// <summary>
        /// targetValue chooses whether an entry caps position or size; min and max act as inclusive
        /// bounds in rangeCap.
        /// </summary>
        protected struct options
        {
            public enum TargetValue
            {
                POSITION = 0,
                SIZE = 1
            };
            public TargetValue targetValue;
            public Vector2i min;
            public Vector2i max;
        };

        /// <summary>
        /// In both cap loops the break comes only after a condition that matched and actually
        /// changed the value, so matching conditions that leave the value within bounds do not end
        /// the search.
        /// </summary>
        protected bool multuallyExclusiveConditions = false;    //!< only uses the first condition if true (works also without conditions)
        /// <summary>
        /// Order matters: each condition caps the unmodified input, so without exclusivity the last
        /// condition that changes the value decides the result.
        /// </summary>
        protected List<KeyValuePair<cuiStylerCondition, options>> conditions = new List<KeyValuePair<cuiStylerCondition, options>>();

        public cuiStylerCapper()
            : base()
        {

        }
        public cuiStylerCapper(cuiStylerCapper copy)
            : base(copy)
        {
            // A new list of struct pairs is built, so later cap calls on either object do not
            // change the other's conditions.
            conditions = new List<KeyValuePair<cuiStylerCondition, options>>(copy.conditions);
            multuallyExclusiveConditions = copy.multuallyExclusiveConditions;
        }

        //! \brief as required by cuiStylerWindowRegion interface
        public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            // Size is capped on the region that already carries the capped position. Both calls
            // return true unconditionally, so the result is always true and apply always writes
            // back.
            bool mod = false;
            WindowRegion intermediateRegion = new WindowRegion(region);


            newRegion = new WindowRegion(region);

            mod |= calculatePosition(window, region, out intermediateRegion);

            mod |= calculateSize(window, intermediateRegion, out newRegion);

            return mod;
        }

        public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            newRegion = new WindowRegion(region);
            // The capped values are pixels, so the region is switched to local coordinates even
            // when no condition matches.
            newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;

            cuiWindowManager wndmanager = window.WindowManager;
            if (wndmanager != null)
            {
                Vector2i resolution = wndmanager.getViewport().Resolution;

                foreach (KeyValuePair<cuiStylerCondition, options> cond_opt_pair in conditions)
                {
                    cuiStylerCondition cond = cond_opt_pair.Key;
                    options opt = cond_opt_pair.Value;

                    Vector2i newPos;
                    // rangeCap receives region.Pos, the input, not newRegion.Pos, so caps from
                    // different conditions do not chain.
                    if (cond.match(resolution) && opt.targetValue == options.TargetValue.POSITION && rangeCap(region.Pos, opt.min, opt.max, out newPos))
                    {
                        newRegion.Pos = newPos;
                        if (MultuallyExclusiveConditions)
                        {
                            break;
                        }
                    }
                }
            }

            // Runs on the new region after capping, whether or not any condition matched.
            newRegion.calculatePositionFromWindow(window);

            return true;
        }

        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
        {
            newRegion = new WindowRegion(region);
            newRegion.SizeCoordinates = cuiWindow.Coordinates.Local;

            cuiWindowManager wndmanager = window.WindowManager;

            if (wndmanager != null)
            {
                Vector2i resolution = wndmanager.getViewport().Resolution;

                foreach (KeyValuePair<cuiStylerCondition, options> cond_opt_pair in conditions)
                {
                    cuiStylerCondition cond = cond_opt_pair.Key;
                    options opt = cond_opt_pair.Value;

                    Vector2i newSize;
                    // only when target value is set to size, it will calc new size
                    if (cond.match(resolution) && opt.targetValue == options.TargetValue.SIZE && rangeCap(region.Size, opt.min, opt.max, out newSize))
                    {
                        // With exclusivity off, a later matching size condition may overwrite this
                        // value.
                        newRegion.Size = newSize;
                        if (MultuallyExclusiveConditions)
                        {
                            break;
                        }
                    }
                }
            }

            newRegion.calculateSizeFromWindow(window);

            return true;
        }

        //! \brief resoruce-dependant cap
        public override void apply()
        {

            if (Target != null)
            {
                // Logging comes before the guard, so re-entrant calls that return early are logged
                // as well.
                DebugLight.log(GetType().ToString() + " apply to target " + Target.getPathToParent());
            }

            // The flag is set before Target.Pos and Target.Size are written; if those writes lead
            // back into apply, for instance through targetEvent, the nested call returns at once.
            if (preventFallacy || Target == null || Target.WindowManager == null) return; // safety measure against event dead loops
            preventFallacy = true;
            WindowRegion region;
			if (calculateRegion(Target, Target.WindowRegion, out region))
			{
				Target.Pos = region.Pos;
				Target.Size = region.Size;
			}
			preventFallacy = false;
        }


        //! \brief fall back method to instantiate a position cap
        public cuiStylerCapper capPosition(Vector2i min, Vector2i max, Defines.ResolutionType resType)
        {
            // With ignoreResolution set, only the type has to match; the styler is returned so
            // calls chain, e.g. capPosition(...).capSize(...).
            cuiStylerCondition cond = default(cuiStylerCondition);
            options opt = default(options);

            opt.min = min;
            opt.max = max;
            opt.targetValue = options.TargetValue.POSITION;
            cond.type = resType;
            cond.ignoreResolution = true;

            conditions.Add(newPair(cond, opt));
            return this;
        }

       
        //! \brief fall back method to instantiate a position cap with resolution checking
        public cuiStylerCapper capPosition(Vector2i min, Vector2i max, Defines.ResolutionType resType, Vector2i resolutionMin, Vector2i resolutionMax)
        {
            // ignoreResolution stays false, so the resolution box must also match, except for the
            // device types, which skip the range.
            cuiStylerCondition cond = default(cuiStylerCondition);
            options opt = default(options);

            opt.min = min;
            opt.max = max;
            opt.targetValue = options.TargetValue.POSITION;
            cond.type = resType;
            cond.resolutionMin = resolutionMin;
            cond.resolutionMax = resolutionMax;

            conditions.Add(newPair(cond, opt));
            return this;
        }


        //! \brief fall back method to instantiate a size cap
        public cuiStylerCapper capSize(Vector2i min, Vector2i max, Defines.ResolutionType resType)
        {
            // Same as the position builder, but the entry caps size only.
            cuiStylerCondition cond = default(cuiStylerCondition);
            options opt = default(options);

            opt.targetValue = options.TargetValue.SIZE;
            opt.min = min;
            opt.max = max;
            cond.type = resType;
            cond.ignoreResolution = true;

            conditions.Add(newPair(cond, opt));
            return this;
        }

        //! \brief fall back method to instantiate a size cap with resolution checking
        public cuiStylerCapper capSize(Vector2i min, Vector2i max, Defines.ResolutionType resType, Vector2i resolutionMin, Vector2i resolutionMax)
        {
            // Size cap that also requires the resolution box, with the same device-type exception.
            cuiStylerCondition cond = default(cuiStylerCondition);
            options opt = default(options);

            opt.targetValue = options.TargetValue.SIZE;
            opt.min = min;
            opt.max = max;
            cond.type = resType;
            cond.resolutionMin = resolutionMin;
            cond.resolutionMax = resolutionMax;

            conditions.Add(newPair(cond, opt));
            return this;
        }

        //! \brief multually exclusive conditions getter/setter
        public bool MultuallyExclusiveConditions
        {
            get { return multuallyExclusiveConditions; }
            set { multuallyExclusiveConditions = value; }
        }

        public override cuiStyler copy()
        {
            return new cuiStylerCapper(this);
        }
        
        /// <summary>
        /// Both overloads ignore their argument and re-run apply; their signatures fit a
        /// window-sender handler and a position handler.
        /// </summary>
        protected void targetEvent(cuiWindow sender)
        {
            apply();
        }
        protected void targetEvent(Vector2i pos)
        {
            apply();
        }

        //! \brief range caps a source sector from min to max
        private bool rangeCap(Vector2i source, Vector2i min, Vector2i max, out Vector2i result)
        {
            // Each axis is clamped on its own: source (150,-5) with min (0,0) and max (100,100)
            // becomes (100,0). The return value is result != source, telling the caller whether a
            // cap took place.
            result = new Vector2i(source);
            if (source.x < min.x)
            {
                result.x = min.x;
            }
            else if (source.x > max.x)
            {
                result.x = max.x;
            }

            if (source.y < min.y)
            {
                result.y = min.y;
            }
            else if (source.y > max.y)
            {
                result.y = max.y;
            }

            return result != source;
        }

        //! \brief wrap method to create a KeyValuePair
        private KeyValuePair<cuiStylerCondition, options> newPair(cuiStylerCondition newCond, options newOpt)
        {
            return new KeyValuePair<cuiStylerCondition, options>(newCond, newOpt);
        }

    };
}
