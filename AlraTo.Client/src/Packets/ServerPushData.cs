namespace AlraTo.Client.Packets
{
    public class ServerPushData
    {
        /// <summary>MAC 주소</summary>
        public string macAddr { get; set; }

        /// <summary>
        /// 1 : ME
        /// 2 : MON
        /// 3 : Both
        /// 4 : GEO
        /// </summary>
        public int operationMode { get; set; }

        /// <summary>0 : Nomal, 1 : physical</summary>
        public int identifyKind { get; set; }

        /// <summary>Left Iris features</summary>
        public string leftFeature { get; set; }
        /// <summary>Right Iris featrues</summary>
        public string rightFeature { get; set; }
        /// <summary>Left 8bit image raw data</summary>
        public string leftImgData { get; set; }
        /// <summary>Right 8bit image raw data</summary>
        public string rightImgData { get; set; }
        public string capturedFaceImgData { get; set; }
        public string serverMatchKey { get; set; }
        /// <summary>device local serial number</summary>
        public string serialNo { get; set; }
        
        /// <summary>Left 8bit image hieght</summary>
        public int leftImgHeight { get; set; }
        /// <summary>Left 8bit image width</summary>
        public int leftImgWidth { get; set; }
        /// <summary>Right 8bit image hieght</summary>
        public int rightImgHeight { get; set; }
        /// <summary>Right 8bit image width</summary>
        public int rightImgWidth { get; set; }

        /// <summary>Left iris center X location</summary>
        public int leftIrisCenterX { get; set; }
        /// <summary>Right iris center X location</summary>
        public int rightIrisCenterX { get; set; }
        /// <summary>Left iris center Y location</summary>
        public int leftIrisCenterY { get; set; }
        /// <summary>Right iris center Y location</summary>
        public int rightIrisCenterY { get; set; }
        /// <summary>Left iris radius</summary>
        public int leftIrisRadius { get; set; }
        /// <summary>Right iris radius</summary>
        public int rightIrisRadius { get; set; }
        /// <summary>Left pupil radius</summary>
        public int leftPupilRadius { get; set; }
        /// <summary>Right pupil radius</summary>
        public int rightPupilRadius { get; set; }

        public int capturedFaceImgHeight { get; set; }
        public int capturedFaceImgWidth { get; set; }
        public int capturedFaceImgSize { get; set; }

        public string bodyTemperature { get; set; }

        /// <summary>read card number</summary>
        public string card { get; set; }
        /// <summary>
        /// 0. none
        /// 1. Mifare Card
        /// 2. 125 EM
        /// </summary>
        public string type { get; set; } 
    }
}
