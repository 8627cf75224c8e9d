/*
 * Computes a lower limit of normal for a measured parameter as a linear function of age and
 * height, and tests whether left and right values agree within a percent margin. The coefficients
 * and the constant are set through properties after construction. A NaN or positive coefficient
 * adds no term, and if neither coefficient adds one the result is NaN.
 */
namespace Renrerio.ClassLibrary.SLPacketLib {

    public class ParameterNormalLimit {

        public const int MAX_HEIGHT_IN_CM = 244;

        public float Constant { get; set; }
        public float AgeCoefficient { get; set; }
        public float HeightCoefficient { get; set; }
        public float BilateralDiffPercent { get; set; }
        public bool IsTemperatureCompensationEnabled { get; set; }

        public ParameterNormalLimit(bool isTcEnabled) {
            // Every coefficient and the constant start at 0, so until they are set CalcLLN returns
            // 0 for any age and height.
            AgeCoefficient = HeightCoefficient = BilateralDiffPercent = Constant = 0;
            IsTemperatureCompensationEnabled = isTcEnabled;
        }

        public float CalcLLN(uint? age, uint? height) {
            bool outSideLimit;
            return CalcLLN(age, height, float.NaN, float.NaN, out outSideLimit);
        }

        /// <summary>
        /// Sums age × AgeCoefficient and height × HeightCoefficient, then adds Constant; e.g. age
        /// 50 at -0.2, height 170 at -0.1 and Constant 60 give -10 - 17 + 60 = 33.
        /// </summary>
        public float CalcLLN(uint? age, uint? height, float upperLimit, float lowerLimit, out bool flag) {
            flag = false;
            float propVal = float.NaN;

            if(!float.IsNaN(AgeCoefficient)) {
                // Only a negative coefficient uses the age; zero seeds a zero term, and a positive
                // one leaves the term NaN so that only height can supply it.
                if(AgeCoefficient < 0) {
                    if(age != null) {
                        propVal = (int)age.Value * AgeCoefficient;
                    } else {
                        // A needed but missing age ends the calculation with NaN.
                        return float.NaN;
                    }
                } else if(AgeCoefficient == 0) {
                    propVal = 0;
                }
            }

            if(!float.IsNaN(HeightCoefficient)) {
                if(HeightCoefficient < 0) {
                    if(height != null) {
                        if(!float.IsNaN(propVal)) {
                            propVal += (int)height.Value * HeightCoefficient;
                        } else {
                            propVal = (int)height.Value * HeightCoefficient;
                        }
                    } else {
                        // A needed but missing height discards any age term, so the whole result
                        // is NaN.
                        propVal = float.NaN;
                    }
                } else if(HeightCoefficient == 0 && float.IsNaN(propVal)) {
                    propVal = 0;
                }
            }


            // flag reports whether Constant itself, not the computed result, lies outside the
            // given limits; a NaN limit skips that side, and nothing is flagged when the result is
            // already NaN.
            if(!float.IsNaN(propVal) && !float.IsNaN(Constant)) {
                if(!float.IsNaN(upperLimit) && Constant > upperLimit) {
                    flag = true;
                }
                if(!float.IsNaN(lowerLimit) && Constant < lowerLimit) {
                    flag = true;
                }
                propVal = propVal + Constant;
            }

            return propVal;
        }

        /// <summary>
        /// Returns null when either side is missing, and false when both are 0 or when one is 0 and
        /// the other positive; otherwise it compares left / right × 100 with 100 ±
        /// BilateralDiffPercent.
        /// </summary>
        public bool? IsSymmetrical(float? leftValue, float? rightValue) {
            if(leftValue == null || rightValue == null)
                return null;

            float val;

            if((leftValue == null || leftValue == 0) && (rightValue == null || rightValue == 0))
                return false;
            if((leftValue == 0 || rightValue == 0) && (leftValue > 0 || rightValue > 0))
                return false;

            val = leftValue.Value / rightValue.Value * 100f;

            // E.g. left 9, right 10 and a 15 percent margin give 90, which passes as 90 >= 85;
            // left 12 gives 120, which fails as 120 > 115.
            if(val < 100) {
                return val >= (100 - BilateralDiffPercent);
            } else {
                return val <= (100 + BilateralDiffPercent);
            }
        }
    }
}
