public enum AdType
{
    Null = 0,
    //展示banner横幅、
    ShowBanner =1,
    //关闭banner
    CloseBanner,
    //展现原生banner
    ShowNativeBanner,
    //关闭原生banner
    CloseNativeBanner,
    //展现插入视频广告
    ShowInterstitialAd,
    //展现奖励视频广告
    ShowReward,
    //展现全屏视频广告
    ShowFullScreenVideo,
    //展现原生插屏广告
    ShowNativeInterstitialAd,
    //展现开屏广告
    ShowSplashAd,
    //展现多广告位插屏广告
    ShowManyAdIdInterstitialAd,
}
