-- MariaDB schema of VIPCoreLibrary. Loaded by db/setup.sh into a server run with sql-mode=ORACLE and
-- lower-case-table-names=1: the given SQL mixes Oracle forms with its MYSQL branches, and names one
-- table in several cases.


-- 会员主档
CREATE TABLE xf_vip (
  xf_vipcode varchar(200),
  eb_birthday datetime,
  eb_birthmmdd varchar(200),
  eb_cardtype varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_defaultmobile varchar(200),
  eb_isspecial varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_qu varchar(200),
  eb_sheng varchar(200),
  eb_shi varchar(200),
  eb_source varchar(200),
  xf_active varchar(200),
  xf_address1 varchar(200),
  xf_address2 varchar(200),
  xf_birthdaydd decimal(18,4),
  xf_birthdaymm decimal(18,4),
  xf_birthdayyyyy decimal(18,4),
  xf_constellation varchar(200),
  xf_educationlevel varchar(200),
  xf_incomerange varchar(200),
  xf_job varchar(200),
  xf_postal varchar(200),
  xf_remark varchar(200),
  xf_sex varchar(200),
  xf_surname varchar(200),
  xf_telephone varchar(200),
  xf_vipemail varchar(200),
  xf_vipid varchar(200),
  xf_zodiac varchar(200),
  xf_carnumber varchar(200),
  eb_group10 varchar(200),
  eb_group11 varchar(200),
  eb_group12 varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  PRIMARY KEY (xf_vipcode)
);

-- 会员卡（每个商圈一张）
CREATE TABLE xf_vipcardlist (
  xf_vipcardno varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_effectbonus decimal(18,4),
  eb_extend_vipcode varchar(200),
  eb_isfreeze varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_source_code varchar(200),
  xf_effectdate datetime,
  xf_expirydate datetime,
  xf_grade varchar(200),
  xf_jointdate datetime,
  xf_password varchar(200),
  xf_vipcardtype varchar(200),
  xf_vipcode varchar(200),
  xf_vipcardid varchar(200) DEFAULT (uuid()),
  eb_amount decimal(18,4),
  eb_count decimal(18,4),
  eb_lastconsume_datetime datetime,
  PRIMARY KEY (xf_vipcardno)
);

-- 会员群组
CREATE TABLE xf_vipgroup (
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_vipcode)
);

-- 会员号前缀及流水号
CREATE TABLE xf_vipprefix (
  eb_prefix varchar(200),
  eb_serialno varchar(200),
  PRIMARY KEY (eb_prefix)
);

-- 会员手机号列表
CREATE TABLE xf_vipmobilelist (
  eb_mobile varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_vipcode varchar(200),
  eb_defaultmobile varchar(200),
  PRIMARY KEY (eb_mobile)
);

-- 会员多媒体（社交账号/OpenID）列表
CREATE TABLE xf_vipmedialist (
  xf_vipcode varchar(200),
  xf_mediabusinessid varchar(200),
  xf_type varchar(50),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_group1 varchar(200),
  eb_group10 varchar(200),
  eb_group2 varchar(200),
  eb_group3 varchar(200),
  eb_group4 varchar(200),
  eb_group5 varchar(200),
  eb_group6 varchar(200),
  eb_group7 varchar(200),
  eb_group8 varchar(200),
  eb_group9 varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mediaid varchar(200),
  xf_remark varchar(200),
  PRIMARY KEY (xf_vipcode, xf_mediabusinessid, xf_type, eb_mediaid)
);

-- 会员合并记录
CREATE TABLE xf_vipmergelist (
  xf_bemergevipcode varchar(200),
  eb_createby varchar(200),
  xf_mergevipcode varchar(200),
  xf_remark varchar(200),
  PRIMARY KEY (xf_bemergevipcode)
);

-- 会员资料变更流水
CREATE TABLE xf_vipledger (
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_mallid varchar(200),
  eb_remark varchar(200),
  xf_grade varchar(200),
  xf_original varchar(200),
  xf_original_cardno varchar(200),
  xf_original_effectdate datetime,
  xf_reason varchar(200),
  xf_target varchar(200),
  xf_target_cardno varchar(200),
  xf_target_expirydate datetime,
  xf_txtype varchar(200),
  xf_vipcode varchar(200)
);

-- 会员资料修改日志（逐字段）
CREATE TABLE xf_vip_updataledger (
  xf_ledgerid varchar(200),
  xf_txtype varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  xf_original varchar(200),
  xf_target varchar(200),
  PRIMARY KEY (xf_ledgerid, xf_txtype)
);

-- 会员MAC地址
CREATE TABLE xf_vipmacaddress (
  xf_macaddress varchar(200),
  eb_create_datetime datetime,
  eb_lastmodify_datetime datetime,
  xf_mallid varchar(200),
  xf_mobile varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_macaddress)
);

-- 会员MAC地址在合作方的次数记录
CREATE TABLE xf_vipmactimes (
  xf_macaddress varchar(200),
  xf_mallid varchar(200),
  xf_times decimal(18,4),
  xf_txdate datetime,
  xf_vipcode varchar(200)
);

-- 会员等级
CREATE TABLE xf_vipgrade (
  xf_grade varchar(200),
  xf_continuedamt decimal(18,4),
  xf_daystandardamt decimal(18,4),
  xf_daystandardbonus decimal(18,4),
  xf_defaultamt decimal(18,4),
  xf_defaultbonus decimal(18,4),
  xf_desci varchar(200),
  xf_effective_date datetime,
  xf_monthstandardamt decimal(18,4),
  xf_monthstandardbonus decimal(18,4),
  xf_period decimal(18,4),
  xf_seq decimal(18,4),
  xf_standardamt decimal(18,4),
  xf_standardbonus decimal(18,4),
  eb_circleid varchar(200),
  xf_discount decimal(18,4),
  PRIMARY KEY (xf_grade)
);

-- 等级业态积分比例
CREATE TABLE xf_vipgradecatalog (
  xf_grade varchar(200),
  xf_catalogcode varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_grade, xf_catalogcode)
);

-- 等级品类积分比例
CREATE TABLE xf_vipgradecategory (
  xf_grade varchar(200),
  eb_categoryid varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_grade, eb_categoryid)
);

-- 等级店铺积分比例
CREATE TABLE xf_vipgradestore (
  xf_grade varchar(200),
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_grade, eb_storeid)
);

-- 会员等级升级标准
CREATE TABLE xf_vipgrade_upgrade (
  xf_upgrade_id varchar(200),
  eb_circleid varchar(200),
  eb_upgrade_effectdate datetime,
  eb_upgrade_expirationdate datetime,
  xf_data_format varchar(200),
  xf_desci varchar(200),
  xf_grade varchar(200),
  xf_isjumpgrade varchar(200),
  xf_qty decimal(18,4),
  xf_upgradeamt decimal(18,4),
  xf_upgradebonus decimal(18,4),
  xf_upgrade_type varchar(200),
  xf_upgrade_order varchar(200),
  xf_seq decimal(18,4),
  PRIMARY KEY (xf_upgrade_id)
);

-- 积分流水
CREATE TABLE xf_bonusledger (
  xf_bonusledgerid varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_effectdate datetime,
  eb_expirydate datetime,
  eb_locationstore varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_payamount decimal(18,4),
  eb_paybonus decimal(18,4),
  eb_rulebonus decimal(18,4),
  eb_rulecode varchar(200),
  eb_storeid varchar(200),
  xf_action varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  xf_docno varchar(200),
  xf_gameid varchar(200),
  xf_game_ledgerid varchar(200),
  xf_grade varchar(200),
  xf_largessid varchar(200),
  xf_parent_docno varchar(200),
  xf_parent_storeid varchar(200),
  xf_parent_tillid varchar(200),
  xf_parent_transactionid varchar(200),
  xf_parent_txdate datetime,
  xf_reasoncode varchar(200),
  xf_remark varchar(200),
  xf_salesgiftid varchar(200),
  xf_salesgift_ledgerid varchar(200),
  xf_source_id varchar(200),
  xf_ticketid varchar(200),
  xf_tillid varchar(200),
  xf_transactionid varchar(200),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_bonusledgerid)
);

-- 积分流水对应的促销积分规则
CREATE TABLE xf_bonusledger_bonusrule (
  xf_bonusledgerid varchar(200),
  eb_rulecode varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_expirydate datetime,
  eb_mallid varchar(200),
  eb_rulebonus decimal(18,4),
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_docno varchar(200),
  xf_grade varchar(200),
  xf_parent_docno varchar(200),
  xf_parent_storeid varchar(200),
  xf_parent_tillid varchar(200),
  xf_parent_transactionid varchar(200),
  xf_parent_txdate datetime,
  xf_remark varchar(200),
  xf_tillid varchar(200),
  xf_transactionid varchar(200),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_bonusledgerid, eb_rulecode)
);

-- 积分池
CREATE TABLE xf_bonuspool (
  eb_id varchar(200),
  eb_circleid varchar(200),
  eb_create_datetime datetime,
  eb_effectdate datetime,
  eb_expirydate datetime,
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  xf_bonus decimal(18,4),
  xf_bonus_ori decimal(18,4),
  xf_reasoncode varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_id)
);

-- 积分池扣减明细
CREATE TABLE xf_bonuspool_detail (
  eb_id varchar(200),
  eb_circleid varchar(200),
  eb_expirydate datetime,
  eb_mallid varchar(200),
  eb_originmallid varchar(200),
  eb_storeid varchar(200),
  xf_bonus decimal(18,4),
  xf_bonusledgerid varchar(200),
  xf_bonuspool_id varchar(200),
  xf_docno varchar(200),
  xf_reasoncode varchar(200),
  xf_tillid varchar(200),
  xf_txdatetime datetime,
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_id)
);

-- 积分池负积分流水
CREATE TABLE xf_bonuspool_negativeledger (
  eb_circleid varchar(200),
  eb_crateby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_storeid varchar(200),
  xf_action varchar(200),
  xf_bonus decimal(18,4),
  xf_docno varchar(200),
  xf_grade varchar(200),
  xf_reasoncode varchar(200),
  xf_tillid varchar(200),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200)
);

-- 积分抵现规则
CREATE TABLE xf_bonusworth (
  xf_bonusworthid varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  eb_desci varchar(200),
  eb_effect_datetime datetime,
  eb_expirydate datetime,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  xf_seq decimal(18,4),
  xf_grade varchar(200),
  eb_mallid varchar(200),
  eb_circleid varchar(200),
  xf_remark varchar(200),
  eb_basebonus decimal(18,4),
  eb_basebonus_to_amount decimal(18,4),
  eb_bonus_incremental decimal(18,4),
  eb_basebonus_singlemax_amount decimal(18,4),
  PRIMARY KEY (xf_bonusworthid)
);

-- 积分抵现规则的店铺设定（BonusWorthLogic.BonusWorth_Query）
CREATE TABLE xf_bonusworthstore (
  xf_bonusworthid varchar(200),
  eb_storeid varchar(200),
  eb_basebonus decimal(18,4),
  eb_basebonus_to_amount decimal(18,4),
  eb_bonus_incremental decimal(18,4),
  eb_basebonus_singlemax_amount decimal(18,4),
  PRIMARY KEY (xf_bonusworthid, eb_storeid)
);

-- 规则主档（积分规则、满赠、礼品兑换、券规则等共用）
CREATE TABLE xf_rulemain (
  xf_ruleid varchar(200),
  eb_birthflag varchar(200),
  eb_birthmmflag varchar(200),
  eb_birthweekflag varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_daynum varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_logic varchar(200),
  eb_mallid varchar(200),
  eb_performtype varchar(200),
  eb_qoh decimal(18,4),
  eb_qty decimal(18,4),
  eb_sales_effectdate datetime,
  eb_sales_expirationdate datetime,
  eb_week varchar(200),
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  xf_fromdate datetime,
  xf_grade varchar(200),
  xf_isdailysales varchar(200),
  xf_ismultiplesheets varchar(200),
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_ruledesci varchar(200),
  xf_seq decimal(18,4),
  xf_sex varchar(200),
  xf_shippingtime varchar(200),
  xf_todate datetime,
  xf_vipcondition varchar(200),
  eb_type varchar(200),
  eb_involvemallid varchar(200),
  eb_expirydate datetime,
  xf_fromvipcardno varchar(200),
  xf_tovipcardno varchar(200),
  PRIMARY KEY (xf_ruleid)
);

-- 规则与券的对应
CREATE TABLE xf_rulemain_ticket (
  xf_ruleid varchar(200),
  xf_ticketid varchar(200),
  PRIMARY KEY (xf_ruleid, xf_ticketid)
);

-- 规则的适用范围集合（店铺、业态、品类、项目、物品等）
CREATE TABLE xf_rulecollection (
  xf_rulecollectionid varchar(200),
  eb_sendtype varchar(200),
  xf_collecttype varchar(200),
  xf_seq decimal(18,4),
  xf_ruleid varchar(200),
  xf_ncode varchar(200),
  xf_active varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  eb_bonusrate decimal(18,4),
  eb_addbonus decimal(18,4),
  xf_discount decimal(18,4),
  eb_sendcode varchar(200),
  eb_sendnum decimal(18,4),
  xf_frmvalue varchar(200),
  xf_tovalue varchar(200),
  xf_count decimal(18,4),
  xf_lessbonus decimal(18,4),
  PRIMARY KEY (xf_rulecollectionid)
);

-- 项目
CREATE TABLE eb_mall (
  eb_mallid varchar(200),
  eb_circleid varchar(200),
  eb_name varchar(200),
  PRIMARY KEY (eb_mallid)
);

-- 店铺
CREATE TABLE eb_store (
  eb_storeid varchar(200),
  eb_catalogid varchar(200),
  eb_mallid varchar(200),
  is_warehouse varchar(200),
  eb_name varchar(200),
  eb_categoryid varchar(200),
  eb_floorid varchar(200),
  eb_brandid varchar(200),
  PRIMARY KEY (eb_storeid)
);

-- 业态
CREATE TABLE eb_catalog (
  eb_catalogid varchar(200),
  eb_desc varchar(200),
  PRIMARY KEY (eb_catalogid)
);

-- 品类
CREATE TABLE eb_category (
  eb_categoryid varchar(200),
  eb_desc varchar(200),
  PRIMARY KEY (eb_categoryid)
);

-- 供应商
CREATE TABLE eb_supplier (
  eb_supplier_id varchar(200),
  eb_name varchar(200),
  PRIMARY KEY (eb_supplier_id)
);

-- 系统参数
CREATE TABLE eb_params (
  str_key varchar(200),
  str_value varchar(200),
  PRIMARY KEY (str_key)
);

-- 自定义日期
CREATE TABLE eb_customdate (
  eb_date varchar(200),
  eb_calendartype varchar(200),
  PRIMARY KEY (eb_date, eb_calendartype)
);

-- 日期对照表（生肖）
CREATE TABLE eb_dmtable_date (
  eb_from datetime,
  eb_zodiac varchar(200),
  PRIMARY KEY (eb_from)
);

-- 异常记录
CREATE TABLE eb_exception (
  eb_id varchar(200),
  eb_api_name varchar(200),
  eb_code varchar(200),
  eb_content varchar(4000),
  eb_entrance varchar(200),
  eb_exname varchar(200),
  eb_func varchar(200),
  eb_funcclass varchar(200),
  eb_group varchar(200),
  eb_guess varchar(4000),
  eb_line varchar(200),
  eb_nickname varchar(200),
  eb_path varchar(1000),
  eb_solution varchar(4000),
  eb_user varchar(200),
  PRIMARY KEY (eb_id)
);

-- 用户
CREATE TABLE eb_userinfo (
  str_user_code varchar(200),
  eb_datapermit varchar(200),
  int_level decimal(18,5),
  str_login_name varchar(200),
  PRIMARY KEY (str_user_code)
);

-- 数据权限明细
CREATE TABLE eb_data_role_detail (
  eb_circleid varchar(200),
  eb_mallid varchar(200),
  eb_role_code varchar(200),
  eb_storeid varchar(200),
  eb_floorid varchar(200),
  eb_buildingid varchar(200)
);

-- 活动
CREATE TABLE eb_active (
  eb_activeid varchar(200),
  eb_starttime datetime,
  PRIMARY KEY (eb_activeid)
);

-- 活动报名
CREATE TABLE eb_activeapply (
  eb_activeid varchar(200),
  eb_mobile varchar(200),
  xf_vipcode varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  PRIMARY KEY (eb_activeid, eb_mobile)
);

-- 自助积分申请
CREATE TABLE eb_vipbuffetbonus (
  buffetcode varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_image1 varchar(2000),
  eb_image2 varchar(2000),
  eb_image3 varchar(2000),
  eb_mallid varchar(200),
  eb_oldimage1 varchar(2000),
  eb_oldimage2 varchar(2000),
  eb_oldimage3 varchar(2000),
  eb_show varchar(200),
  eb_status varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (buffetcode)
);

-- 积分购买模式
CREATE TABLE eb_bonuspurchase_mode (
  eb_id varchar(200),
  eb_grade varchar(200),
  eb_effect_datetime datetime,
  eb_expiry_datetime datetime,
  eb_isdelete varchar(200) DEFAULT '0',
  eb_status varchar(200),
  eb_confirmby varchar(200),
  eb_confirmdate datetime,
  eb_unconfirby varchar(200),
  eb_unconfirdate datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  PRIMARY KEY (eb_id)
);

CREATE TABLE eb_brand (
  eb_brandid varchar(200),
  eb_name varchar(200),
  PRIMARY KEY (eb_brandid)
);

CREATE TABLE eb_daylist (
  eb_datetime datetime,
  eb_month varchar(200),
  eb_year varchar(200)
);

CREATE TABLE eb_dmtable_number (
  eb_desci varchar(200),
  eb_from decimal(18,4),
  eb_group varchar(200),
  eb_to decimal(18,4),
  eb_seq decimal(18,4)
);

CREATE TABLE eb_endofmonth (
  eb_month varchar(200),
  eb_year varchar(200)
);

CREATE TABLE eb_floor (
  eb_buildingid varchar(200),
  eb_floorid varchar(200),
  PRIMARY KEY (eb_floorid)
);

CREATE TABLE eb_promo_detail (
  eb_promo_id varchar(200),
  eb_promo_desci varchar(200),
  eb_condition_exp varchar(4000),
  eb_algorithm_exp varchar(4000),
  eb_start_date datetime,
  eb_end_date datetime,
  eb_promo_type varchar(200),
  eb_seq int,
  PRIMARY KEY (eb_promo_id)
);

CREATE TABLE eb_promo_param (
  eb_promo_id varchar(200)
);

CREATE TABLE eb_std_option (
  eb_desc varchar(200),
  eb_id varchar(200),
  eb_root_id varchar(200),
  eb_storeid varchar(200),
  PRIMARY KEY (eb_id)
);

CREATE TABLE eb_weixin_verification (
  eb_code varchar(200),
  eb_expirydate datetime,
  xf_vipcode varchar(200)
);

CREATE TABLE xf_bonusaction (
  xf_action varchar(200),
  xf_action_desci varchar(200),
  PRIMARY KEY (xf_action)
);

CREATE TABLE xf_vipgiftuseitem (
  xf_docno varchar(200),
  xf_itemno varchar(200),
  xf_qty decimal(18,4),
  xf_storecode varchar(200),
  xf_txdate datetime
);

-- 促销积分规则：XF_RULEMAIN 中未删除的 BR 规则（BonusRuleLogic.BonusRuleModify 写入 XF_RULEMAIN/XF_RULECOLLECTION）
CREATE VIEW xf_vipbonusrule AS SELECT xf_ruleid, eb_birthflag, eb_birthmmflag, eb_birthweekflag, eb_daynum, eb_logic, eb_week, xf_fromdate, xf_fromvipcardno, xf_grade, xf_seq, xf_sex, xf_shippingtime, xf_todate, xf_tovipcardno, eb_create_datetime, eb_type, eb_isdelete FROM xf_rulemain WHERE eb_performtype = 'BR' AND eb_isdelete = '0';

-- 促销积分规则的业态 / 店铺比例：XF_RULECOLLECTION 中 Catalog / Store 类（XF_NCODE 为业态 / 店铺编号）
CREATE VIEW xf_vipbonusrulecatalog AS SELECT xf_ruleid, xf_ncode xf_catalogcode, eb_addbonus, eb_bonusrate, xf_amount, xf_bonus FROM xf_rulecollection WHERE xf_collecttype = 'Catalog';

CREATE VIEW xf_vipbonusrulestore AS SELECT xf_ruleid, xf_ncode eb_storeid, eb_addbonus, eb_bonusrate, xf_amount, xf_bonus FROM xf_rulecollection WHERE xf_collecttype = 'Store';


CREATE TABLE eb_item (
  xf_itemdesci varchar(1000),
  xf_itemno varchar(200)
);

CREATE TABLE eb_item_costadjd (
  xf_adjvalue decimal(18,4),
  xf_costadjno varchar(200),
  xf_plu varchar(200)
);

CREATE TABLE eb_item_costadjh (
  xf_costadjno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_adjtype varchar(200),
  xf_localstorecode varchar(200),
  xf_status varchar(200),
  PRIMARY KEY (xf_costadjno)
);

CREATE TABLE eb_item_costbal (
  xf_aucost decimal(18,4),
  xf_qty decimal(18,4),
  xf_baldate datetime,
  xf_style varchar(200)
);

CREATE TABLE eb_item_giftuseh (
  xf_docno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_ticketledgerid varchar(200),
  xf_bonusledgerid varchar(200),
  xf_mallid varchar(200),
  xf_parentno varchar(200),
  xf_receive_date varchar(200),
  xf_remarks varchar(1000),
  xf_storecode varchar(200),
  xf_txdate datetime,
  xf_txtype varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_docno)
);

CREATE TABLE eb_item_giftuseitem (
  eb_id varchar(200) NOT NULL,
  eb_itemruleid varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  xf_docno varchar(200),
  xf_itemno varchar(200),
  xf_qty decimal(18,4),
  xf_storecode varchar(200),
  xf_txdate datetime,
  xf_type varchar(200),
  PRIMARY KEY (eb_id)
);

CREATE TABLE eb_item_grh (
  xf_grno varchar(200),
  xf_grstorecode varchar(200),
  xf_status varchar(200),
  xf_suppcode varchar(200),
  xf_grdate datetime,
  xf_confirmdate datetime,
  xf_confirmby varchar(200),
  xf_unconfirmdate datetime,
  xf_unconfirmby varchar(200),
  xf_version varchar(200),
  eb_create_datetime datetime,
  eb_createby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_lastmodifyby varchar(200)
);

CREATE TABLE eb_item_gritem (
  xf_grno varchar(200),
  xf_grstorecode varchar(200),
  xf_intrqty decimal(18,4),
  xf_itemttlcost decimal(18,4),
  xf_plu varchar(200),
  xf_suppqty decimal(18,4)
);

CREATE TABLE eb_item_group (
  xf_group varchar(200) NOT NULL,
  xf_day_exchange decimal(18,4),
  xf_desc varchar(1000),
  xf_month_exchange decimal(18,4),
  xf_parent_code varchar(200),
  xf_seq varchar(200),
  xf_total_exchange decimal(18,4),
  xf_year_exchange decimal(18,4),
  PRIMARY KEY (xf_group)
);

CREATE TABLE eb_item_gth (
  eb_create_datetime datetime,
  xf_gtno varchar(200),
  xf_gtstorecode varchar(200),
  xf_status varchar(200),
  xf_suppcode varchar(200),
  xf_gtdate datetime,
  eb_lastmodify_datetime datetime,
  eb_lastmodifyby varchar(200),
  xf_version varchar(200)
);

CREATE TABLE eb_item_gtitem (
  xf_gtdate datetime,
  xf_gtno varchar(200),
  xf_gtstorecode varchar(200),
  xf_item_price decimal(18,4),
  xf_notaxsuppucost decimal(18,4),
  xf_plu varchar(200),
  xf_qty decimal(18,4),
  xf_suppttlcost decimal(18,4)
);

CREATE TABLE eb_item_itemdm (
  eb_createby varchar(200),
  eb_lastmodifyby varchar(200),
  xf_amt decimal(18,4),
  xf_bonus decimal(18,4),
  xf_cost decimal(18,4),
  xf_costcenter varchar(200),
  xf_docno varchar(200),
  xf_itemlotnum varchar(200),
  xf_plu varchar(200),
  xf_postdate datetime,
  xf_qty decimal(18,4),
  xf_storecode varchar(200),
  xf_style varchar(200),
  xf_suppcode varchar(200),
  xf_txdate datetime,
  xf_txtype varchar(200),
  xf_userid varchar(200)
);

CREATE TABLE eb_item_itemext (
  xf_storecode varchar(200) NOT NULL,
  xf_plu varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_lastmodifyby varchar(200),
  xf_aucost decimal(18,4),
  xf_costcenter varchar(200),
  xf_dlflag varchar(200),
  xf_itemlotnum varchar(200),
  xf_qoh decimal(18,4),
  xf_style varchar(200),
  PRIMARY KEY (xf_storecode, xf_plu)
);

CREATE TABLE eb_item_itemextstat (
  xf_storecode varchar(200) NOT NULL,
  xf_plu varchar(200) NOT NULL,
  xf_dlflag varchar(200),
  xf_lastmodby varchar(200),
  xf_style varchar(200),
  PRIMARY KEY (xf_storecode, xf_plu)
);

CREATE TABLE eb_item_itemtaskrate (
  xf_effectdate datetime,
  xf_plu varchar(200),
  xf_inputvat decimal(18,4)
);

CREATE TABLE eb_item_library (
  xf_itemno varchar(200) NOT NULL,
  eb_amount decimal(18,4),
  eb_bonus decimal(18,4),
  eb_group varchar(200),
  xf_bonus decimal(18,4),
  xf_itemdesci varchar(1000),
  xf_maxexchange decimal(18,4),
  xf_remarks varchar(1000),
  eb_barcode varchar(200),
  xf_aucost decimal(18,4),
  xf_mallid varchar(200),
  xf_status varchar(200),
  xf_suppcode varchar(200),
  xf_photopath varchar(200),
  xf_effectdate datetime,
  xf_cutoffdate datetime,
  PRIMARY KEY (xf_itemno)
);

CREATE TABLE eb_item_movstatloc (
  xf_costballastmodify datetime,
  xf_qohballastupdate datetime,
  xf_costballastupdate datetime,
  xf_costcenter varchar(200),
  xf_lastaucostdate datetime,
  xf_qohballastmodify datetime,
  xf_storecode varchar(200)
);

CREATE TABLE eb_item_qtyadjd (
  xf_plu varchar(200),
  xf_qtyadjno varchar(200),
  xf_storecode varchar(200),
  xf_adjqty decimal(18,4),
  xf_aucost decimal(18,4)
);

CREATE TABLE eb_item_qtyadjh (
  xf_qtyadjno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_adjtype varchar(200),
  xf_status varchar(200),
  xf_storecode varchar(200),
  PRIMARY KEY (xf_qtyadjno)
);

-- 礼品兑换规则：GiftRuleLogic.GiftRuleModify 存为 xf_rulemain（EB_PERFORMTYPE 'IT'）及其 xf_rulecollection
CREATE VIEW eb_item_rule AS SELECT xf_ruleid eb_itemruleid, eb_birthflag, eb_birthmmflag, eb_circleid, eb_daynum, eb_isdelete, eb_logic, eb_type, eb_week, xf_fromdate, xf_fromvipcardno, xf_grade, xf_sex, xf_shippingtime, xf_todate, xf_tovipcardno, xf_seq, eb_create_datetime FROM xf_rulemain WHERE eb_performtype = 'IT';

CREATE VIEW eb_item_rule_involveditem AS SELECT xf_ruleid eb_itemruleid, xf_ncode xf_itemno, xf_amount, xf_bonus, xf_discount FROM xf_rulecollection WHERE xf_collecttype = 'Item';

CREATE VIEW eb_item_rule_mall AS SELECT xf_ruleid eb_itemruleid, xf_ncode eb_mallid FROM xf_rulecollection WHERE xf_collecttype = 'Mall';

CREATE TABLE eb_item_stkcnt (
  xf_cntqty decimal(18,4),
  xf_plu varchar(200),
  xf_stkno varchar(200),
  xf_storecode varchar(200)
);

CREATE TABLE eb_item_stkimgh (
  xf_stkno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_status varchar(200),
  xf_stkdate datetime,
  xf_storecode varchar(200),
  PRIMARY KEY (xf_stkno)
);

CREATE TABLE eb_item_stocklock (
  eb_id varchar(200),
  eb_isunlock varchar(200),
  xf_txdate datetime,
  eb_create_datetime datetime,
  eb_createby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_isdelete varchar(200)
);

CREATE TABLE eb_item_supptaskrate (
  xf_effectdate datetime,
  xf_inputvat decimal(18,4),
  xf_suppcode varchar(200)
);

CREATE TABLE eb_item_trfind (
  xf_orginqty decimal(18,4),
  xf_plu varchar(200),
  xf_trfinno varchar(200),
  xf_trfinstore varchar(200),
  xf_trfoutstore varchar(200)
);

CREATE TABLE eb_item_trfinh (
  xf_status varchar(200),
  xf_trfindate datetime,
  xf_trfinno varchar(200),
  xf_trfoutno varchar(200),
  xf_version varchar(200)
);

CREATE TABLE eb_item_trfoutd (
  xf_orgoutqty decimal(18,4),
  xf_plu varchar(200),
  xf_trfoutno varchar(200),
  xf_trfoutstore varchar(200),
  xf_actoutqty decimal(18,4)
);

CREATE TABLE eb_item_trfouth (
  xf_trfoutno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_status varchar(200),
  xf_trfconfirmby varchar(200),
  xf_trfconfirmdate datetime,
  xf_trfinstore varchar(200),
  xf_trfoutdate datetime,
  xf_trfoutstore varchar(200),
  xf_version varchar(200),
  PRIMARY KEY (xf_trfoutno)
);

CREATE TABLE xf_giftbag (
  xf_giftbagid varchar(200) NOT NULL,
  eb_isdelete varchar(200),
  xf_desci varchar(1000),
  PRIMARY KEY (xf_giftbagid)
);

CREATE TABLE xf_giftbag_ext (
  xf_giftbagid varchar(200),
  xf_type varchar(200),
  xf_value decimal(18,4),
  xf_ticketid varchar(200)
);

CREATE TABLE xf_reason (
  xf_reasoncode varchar(200) NOT NULL,
  xf_desci varchar(1000),
  PRIMARY KEY (xf_reasoncode)
);

CREATE TABLE xf_salesgiftledger (
  xf_salesgift_ledgerid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  xf_action varchar(200),
  xf_exchangedate datetime,
  xf_giftbagid varchar(200),
  xf_grade varchar(200),
  xf_parent_id varchar(200),
  xf_remark varchar(1000),
  xf_salesgiftid varchar(200),
  xf_source_id varchar(200),
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  eb_linenum int,
  PRIMARY KEY (xf_salesgift_ledgerid)
);

CREATE TABLE xf_salesgiftledger_gift (
  xf_key varchar(200),
  xf_ledgerid varchar(200),
  xf_qty decimal(18,4),
  xf_salesgift_ledgerid varchar(200),
  xf_type varchar(200),
  xf_value varchar(200)
);

CREATE TABLE xf_salesgiftledger_salesdata (
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_docno varchar(200),
  xf_salesgift_ledgerid varchar(200),
  xf_tillid varchar(200),
  xf_txdate datetime,
  xf_vipcode varchar(200)
);

CREATE TABLE xf_salesgiftledger_ticketcost (
  xf_salesgift_ledgerid varchar(200),
  xf_txdate datetime,
  eb_storeid varchar(200),
  xf_tillid varchar(200),
  xf_docno varchar(200),
  xf_sales_amount decimal(18,4),
  xf_vipcode varchar(200),
  xf_ticketid varchar(200),
  xf_ticket_amount decimal(18,4),
  eb_serialid varchar(200),
  xf_cost_amount decimal(18,4)
);

CREATE TABLE xf_salesofgift (
  xf_salesofgiftid varchar(200) NOT NULL,
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  xf_salesofgifttypeid varchar(200),
  xf_desci varchar(1000),
  eb_isdelete varchar(200),
  xf_gifttype varchar(200),
  eb_create_datetime datetime,
  eb_createby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_effectdate datetime,
  eb_expirationdate datetime,
  xf_vipown varchar(200),
  eb_logic varchar(200),
  eb_birthflag varchar(200),
  eb_week varchar(200),
  eb_daynum varchar(200),
  eb_birthmmflag varchar(200),
  xf_shippingtime varchar(200),
  xf_vipcondition varchar(200),
  xf_grade varchar(200),
  xf_fromvipcardno varchar(200),
  xf_tovipcardno varchar(200),
  xf_sex varchar(200),
  eb_circleid varchar(200),
  eb_mallid varchar(200),
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  eb_sales_effectdate datetime,
  eb_sales_expirationdate datetime,
  eb_qty decimal(18,4),
  eb_qoh decimal(18,4),
  xf_ismultiplesheets varchar(200),
  PRIMARY KEY (xf_salesofgiftid)
);

-- 满赠（按小票）参与门店
CREATE TABLE xf_salesofgiftstore (
  xf_salesofgiftid varchar(200) NOT NULL,
  eb_storeid varchar(200) NOT NULL,
  PRIMARY KEY (xf_salesofgiftid, eb_storeid)
);

CREATE TABLE xf_salesofgift_gifttype (
  xf_salesofgift_gifttypeid varchar(200) NOT NULL,
  xf_salesofgift_gifttype_desci varchar(1000),
  PRIMARY KEY (xf_salesofgift_gifttypeid)
);

CREATE TABLE xf_salesofgift_gifttype_ext (
  xf_salesofgift_gifttypeid varchar(200),
  xf_ticketid varchar(200)
);

CREATE TABLE xf_salesofgiftledger (
  eb_id varchar(200) NOT NULL,
  xf_exchange_datetime datetime,
  xf_salesofgiftid varchar(200),
  xf_salesofgifttypeid varchar(200),
  eb_count decimal(18,4),
  xf_vipcode varchar(200),
  xf_action varchar(200),
  xf_parent_id varchar(200),
  PRIMARY KEY (eb_id)
);

CREATE TABLE xf_salesofgiftledger_salesdata (
  eb_id varchar(200),
  xf_salesofgiftledgerid varchar(200),
  eb_storeid varchar(200),
  xf_tillid varchar(200),
  xf_docno varchar(200),
  xf_txdate datetime,
  xf_parent_id varchar(200)
);

CREATE TABLE xf_salesofgiftlevel (
  xf_salesofgiftid varchar(200) NOT NULL,
  xf_amount decimal(18,4) NOT NULL,
  eb_qoh decimal(18,4),
  xf_salesofgift_gifttypeid varchar(200),
  PRIMARY KEY (xf_salesofgiftid, xf_amount)
);

CREATE TABLE xf_salesofgifttype (
  xf_salesofgifttypeid varchar(200) NOT NULL,
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  PRIMARY KEY (xf_salesofgifttypeid)
);

CREATE TABLE xf_tender (
  xf_tenderid varchar(200) NOT NULL,
  eb_isbonus varchar(200),
  xf_issalesgift_ticket varchar(200),
  PRIMARY KEY (xf_tenderid)
);

CREATE TABLE xf_ticket (
  xf_ticketid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_iscommon varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_qoh decimal(18,4),
  eb_qty decimal(18,4),
  eb_use_expirationdate datetime,
  xf_amount decimal(18,4),
  xf_desci varchar(1000),
  xf_disamount decimal(18,4),
  xf_discount decimal(18,4),
  xf_isonshelves varchar(200),
  xf_isreview varchar(200),
  xf_itemno varchar(200),
  xf_remark varchar(1000),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_serialpassword varchar(200),
  xf_singlemin_amount decimal(18,4),
  xf_ticketgroupid varchar(200),
  xf_type varchar(200),
  xf_vipown varchar(200),
  eb_use_effectdate datetime,
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  PRIMARY KEY (xf_ticketid)
);

CREATE TABLE xf_ticket_batch (
  xf_batchid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_effectmode varchar(200),
  eb_effectperiod decimal(18,4),
  eb_fromdate datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_qoh decimal(18,4),
  eb_qty decimal(18,4),
  eb_todate datetime,
  eb_use_effectdate datetime,
  eb_use_expirationdate datetime,
  xf_batchname varchar(200),
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_ticketid varchar(200),
  eb_length decimal(18,4),
  eb_isdelete varchar(200) DEFAULT '0',
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  PRIMARY KEY (xf_batchid)
);

CREATE TABLE xf_ticket_batch_ledger (
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_qoh decimal(18,4),
  xf_batchid varchar(200),
  xf_ticketid varchar(200)
);

CREATE TABLE xf_ticketgroup (
  xf_ticketgroupid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_isdelete varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_desci varchar(1000),
  PRIMARY KEY (xf_ticketgroupid)
);

CREATE TABLE xf_ticketledger (
  eb_ledgerid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_serialid varchar(200),
  eb_storeid varchar(200),
  eb_use_effectdate datetime,
  eb_use_expirationdate datetime,
  xf_action varchar(200),
  xf_amount decimal(18,4),
  xf_batchid varchar(200),
  xf_bonus decimal(18,4),
  xf_discount decimal(18,4),
  xf_docno varchar(200),
  xf_gameid varchar(200),
  xf_game_ledgerid varchar(200),
  xf_grade varchar(200),
  xf_itemdocno varchar(200),
  xf_largessid varchar(200),
  xf_mediabusinessid varchar(200),
  xf_parent_docno varchar(200),
  xf_qty decimal(18,4),
  xf_reasoncode varchar(200),
  xf_remark varchar(1000),
  xf_salesgiftid varchar(200),
  xf_salesgift_ledgerid varchar(200),
  xf_serial_type varchar(200),
  xf_source_id varchar(200),
  xf_ticketid varchar(200),
  xf_tillid varchar(200),
  xf_transactionid varchar(200),
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_ledgerid)
);

CREATE TABLE xf_ticketserial (
  eb_serialid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_use_effectdate datetime,
  eb_use_expirationdate datetime,
  xf_active varchar(200),
  xf_batchid varchar(200),
  xf_ticketid varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_serialid)
);

CREATE TABLE xf_ticketserial_log (
  eb_logid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_serialid varchar(200),
  eb_use_effectdate datetime,
  eb_use_effectdate_old datetime,
  eb_use_expirationdate datetime,
  eb_use_expirationdate_old datetime,
  PRIMARY KEY (eb_logid)
);

CREATE TABLE xf_transsalesitem (
  xf_txdate datetime NOT NULL,
  eb_storeid varchar(200) NOT NULL,
  xf_tillid varchar(200) NOT NULL,
  xf_docno varchar(200) NOT NULL,
  eb_linenum int NOT NULL,
  xf_amount decimal(18,4),
  xf_plu varchar(200),
  xf_qty decimal(18,4),
  PRIMARY KEY (xf_txdate, eb_storeid, xf_tillid, xf_docno, eb_linenum)
);

CREATE TABLE xf_transsalestender (
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_docno varchar(200),
  xf_extended varchar(200),
  xf_tenderid varchar(200),
  xf_tillid varchar(200),
  xf_txdate datetime
);

CREATE TABLE xf_transsalestotal (
  xf_bonus decimal(18,4),
  xf_source_id varchar(200),
  xf_photopath varchar(200),
  xf_txdate datetime NOT NULL,
  eb_storeid varchar(200) NOT NULL,
  xf_tillid varchar(200) NOT NULL,
  xf_docno varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_mallid varchar(200),
  xf_bscontractstorecode varchar(200),
  xf_invoiceid varchar(200),
  xf_netamount decimal(18,4),
  xf_parent_docno varchar(200),
  xf_parent_storeid varchar(200),
  xf_parent_tillid varchar(200),
  xf_parent_txdate datetime,
  xf_transactionid varchar(200),
  xf_txdatetime datetime,
  xf_vipcode varchar(200),
  xf_action varchar(200),
  PRIMARY KEY (xf_txdate, eb_storeid, xf_tillid, xf_docno)
);

CREATE TABLE xf_vipgame (
  xf_gameid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_expiry_datetime datetime,
  eb_isdelete varchar(200),
  eb_mallid varchar(200),
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  xf_gamename varchar(200),
  xf_type varchar(200),
  eb_effect_datetime datetime,
  PRIMARY KEY (xf_gameid)
);

CREATE TABLE xf_vipgamegift (
  xf_gamegiftid varchar(200) NOT NULL,
  eb_create_datetime datetime,
  eb_isdelete varchar(200),
  eb_lastmodify_datetime datetime,
  xf_desci varchar(1000),
  xf_remark varchar(1000),
  PRIMARY KEY (xf_gamegiftid)
);

CREATE TABLE xf_vipgamegift_ext (
  xf_ticketid varchar(200),
  xf_gamegiftid varchar(200),
  xf_type varchar(200),
  xf_value decimal(18,4)
);

CREATE TABLE xf_vipgamegrade (
  xf_gameid varchar(200) NOT NULL,
  xf_grade varchar(200) NOT NULL,
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_gameid, xf_grade)
);

CREATE TABLE xf_vipgameledger (
  eb_ledgerid varchar(200) NOT NULL,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_gamegiftid varchar(200),
  xf_gameid varchar(200),
  xf_playgame_bonus decimal(18,4),
  xf_remark varchar(1000),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_ledgerid)
);

CREATE TABLE xf_vipgameledger_gift (
  xf_key varchar(200),
  xf_ledgerid varchar(200),
  xf_qty decimal(18,4),
  xf_remark varchar(1000),
  xf_type varchar(200),
  xf_value varchar(200)
);

CREATE TABLE xf_vipgametype (
  xf_gamegiftid varchar(200),
  xf_gameid varchar(200),
  xf_value decimal(18,4)
);

CREATE TABLE xf_viplargess (
  xf_largessid varchar(200) NOT NULL,
  eb_circleid varchar(200),
  eb_count decimal(18,4),
  eb_effectdate datetime,
  eb_expirationdate datetime,
  eb_isdelete varchar(200),
  eb_lastmodifyby varchar(200),
  xf_active varchar(200),
  xf_bonus decimal(18,4),
  xf_desci varchar(1000),
  xf_largesstype varchar(200),
  xf_ticketid varchar(200),
  eb_lastmodify_datetime datetime,
  PRIMARY KEY (xf_largessid)
);

CREATE TABLE xf_viplargess_mall (
  xf_largessid varchar(200) NOT NULL,
  eb_mallid varchar(200) NOT NULL,
  PRIMARY KEY (xf_largessid, eb_mallid)
);

-- On-hand quantity per store and item, read from the store stock table.
CREATE VIEW xf_v_qoh AS SELECT xf_storecode, xf_plu, xf_qoh FROM eb_item_itemext;

-- Document-number sequences read by Public.GetDocno as <DocType>_SEQUENCE.NextVal
CREATE SEQUENCE KO_SEQUENCE;
CREATE SEQUENCE KI_SEQUENCE;
CREATE SEQUENCE KB_SEQUENCE;
CREATE SEQUENCE TSL_SEQUENCE;
CREATE SEQUENCE SA_SEQUENCE;
CREATE SEQUENCE SR_SEQUENCE;
CREATE SEQUENCE VR_SEQUENCE;
CREATE SEQUENCE BA_SEQUENCE;
CREATE SEQUENCE BB_SEQUENCE;
CREATE SEQUENCE BC_SEQUENCE;
CREATE SEQUENCE BD_SEQUENCE;
CREATE SEQUENCE BE_SEQUENCE;
CREATE SEQUENCE BF_SEQUENCE;
CREATE SEQUENCE BG_SEQUENCE;
CREATE SEQUENCE BH_SEQUENCE;
CREATE SEQUENCE BI_SEQUENCE;
CREATE SEQUENCE BJ_SEQUENCE;
CREATE SEQUENCE BL_SEQUENCE;
CREATE SEQUENCE BM_SEQUENCE;
CREATE SEQUENCE BN_SEQUENCE;
CREATE SEQUENCE BO_SEQUENCE;
CREATE SEQUENCE BP_SEQUENCE;
CREATE SEQUENCE BQ_SEQUENCE;
CREATE SEQUENCE BR_SEQUENCE;
CREATE SEQUENCE BS_SEQUENCE;
CREATE SEQUENCE BT_SEQUENCE;
CREATE SEQUENCE BU_SEQUENCE;
CREATE SEQUENCE BV_SEQUENCE;
CREATE SEQUENCE BW_SEQUENCE;
CREATE SEQUENCE BX_SEQUENCE;
CREATE SEQUENCE BY_SEQUENCE;
CREATE SEQUENCE BZ_SEQUENCE;
CREATE SEQUENCE B0_SEQUENCE;
CREATE SEQUENCE B1_SEQUENCE;
CREATE SEQUENCE B2_SEQUENCE;
CREATE SEQUENCE B3_SEQUENCE;
CREATE SEQUENCE B4_SEQUENCE;
CREATE SEQUENCE B5_SEQUENCE;
CREATE SEQUENCE B6_SEQUENCE;
CREATE SEQUENCE B7_SEQUENCE;
CREATE SEQUENCE B8_SEQUENCE;
CREATE SEQUENCE B9_SEQUENCE;
CREATE SEQUENCE K_SEQUENCE;
CREATE SEQUENCE KE_SEQUENCE;
CREATE SEQUENCE KA_SEQUENCE;
CREATE SEQUENCE KS_SEQUENCE;
CREATE SEQUENCE KT_SEQUENCE;
CREATE SEQUENCE KU_SEQUENCE;
CREATE SEQUENCE KR_SEQUENCE;
CREATE SEQUENCE KG_SEQUENCE;
CREATE SEQUENCE KN_SEQUENCE;
CREATE SEQUENCE KV_SEQUENCE;
CREATE SEQUENCE KW_SEQUENCE;
CREATE SEQUENCE BK_SEQUENCE;

-- to_number and trunc (of a date), the functions of the given SQL that MariaDB lacks
SET sql_mode = '';
CREATE FUNCTION to_number(s VARCHAR(200)) RETURNS DOUBLE DETERMINISTIC RETURN CAST(s AS DOUBLE);
CREATE FUNCTION trunc(d DATETIME) RETURNS DATETIME DETERMINISTIC RETURN CAST(DATE(d) AS DATETIME);
SET sql_mode = 'ORACLE';
