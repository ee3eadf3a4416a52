namespace nsoftware.SecureBlackbox {

}
